/*
 * Adds a SoundtrackOverride for Soundtrack in each scene listed in InScenes, or in every scene
 * when the list is empty. It takes no story element data and needs no wrapper.
 */
using DALRARA.SwitchBlade;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WGOverrideSoundtrack : SwitchBladeInitializableBehaviour, IWGStatelessStoryPopulator
{
    [SerializeField] public SlugThreeSoundtrack Soundtrack;
    public List<WorldGraphScene> InScenes = new List<WorldGraphScene>();

    [SwitchBladeInject] IWGSceneProvider SceneProvider;
    [SwitchBladeInject] SimplePrefabFactory PrefabFactory;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public void PopulateWorldGraph()
    {
        Initialize();
        if (InScenes.Count == 0 || InScenes.Any(o => o.ID == SceneProvider.SceneId))
        {
            var newObj = PrefabFactory.InstantiateBlankGameObject("SoundtrackOverride");
            var soundOverride = newObj.AddComponent<SoundtrackOverride>();
            // -int.MaxValue is -2147483647, one above int.MinValue.
            soundOverride.Priority = -int.MaxValue;
            soundOverride.Soundtrack = this.Soundtrack;
        }
    }

}
