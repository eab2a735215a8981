/*
 * Exposes a serialized SlugThreeCameraConfig as an ICameraConfig property source; TryGetProperty
 * fails only when no config is set.
 */
using FullInspector;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.CameraTools;

public class SlugThreeCameraConfigComponent : UnityEngine.MonoBehaviour, IPropertySource<ICameraConfig> {
    [UnityEngine.SerializeField]
    private SlugThreeCameraConfig Config;

    public bool TryGetProperty(out ICameraConfig result) {
        result = Config;
        return result != null;
    }
}
