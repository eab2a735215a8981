using System.Collections.Generic;

namespace DALRARA.SwitchBlade.CameraTools {
    public interface ICameraOffsetLayerDefaults {
        IList<int> DefaultOffsetLayers { get; }
        ICameraConfig DefaultConfigForOffsetLayer(int layer);
        ICameraTargetInfoSource DefaultTargetForOffsetLayer(int layer);
    }
}
