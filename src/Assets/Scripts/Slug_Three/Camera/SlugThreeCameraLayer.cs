/*
 * Asset that gives one numbered offset layer a default camera config. The nested defaults class
 * loads every such asset under Resources Data/CameraLayers once at construction, maps each layer
 * number to its config, lists those numbers as the default layers, and gives every layer the same
 * shared target whose info is default apart from being additive.
 */
using DALRARA.SwitchBlade.CameraTools;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/Camera/Camera Layer")]
public class SlugThreeCameraLayer : ScriptableObject {
    public int OverrideLayer;
    public SlugThreeCameraConfigScriptableObject DefaultConfig;

    public class SlugThreeCameraDefaults : ICameraOffsetLayerDefaults {
        private Dictionary<int, ICameraConfig> Configs;
        private CameraTargetInfoSource ZeroSource;

        public SlugThreeCameraDefaults() {
            ZeroSource = new CameraTargetInfoSource();
            ZeroSource.TargetInfo = new CameraTargetInfo() { IsAdditive = true };

            // ToDictionary throws if two assets share an OverrideLayer, and each asset needs a
            // DefaultConfig because its Property is read here.
            Configs = Resources.LoadAll<SlugThreeCameraLayer>("Data/CameraLayers").ToDictionary(o => o.OverrideLayer, o => o.DefaultConfig.Property);
            DefaultOffsetLayers = Configs.Keys.ToList().AsReadOnly();
        }

        public IList<int> DefaultOffsetLayers {
            get; private set;
        }

        public ICameraConfig DefaultConfigForOffsetLayer(int layer) {
            ICameraConfig result;
            if(Configs.TryGetValue(layer, out result)) {
                return result;
            }
            // A layer with no asset gets null rather than an error.
            return null;
        }

        public ICameraTargetInfoSource DefaultTargetForOffsetLayer(int layer) {
            return ZeroSource;
        }
    }
}
