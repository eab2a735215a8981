/*
 * Asset that offers a serialized SlugThreeCameraConfig as an ICameraConfig property source.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.CameraTools;
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/Slug Three Camera Config Scriptable Object")]
public class SlugThreeCameraConfigScriptableObject : ScriptableObject, IPropertySource<ICameraConfig>
{
    [SerializeField]
    private SlugThreeCameraConfig Config;

    public ICameraConfig Property
    {
        get { return Config; }
    }

    /// <summary>
    /// Hands back the stored config either way and succeeds exactly when it is non-null.
    /// </summary>
    public bool TryGetProperty(out ICameraConfig result)
    {
        result = Property;
        return result != null;
    }
}
