/*
 * Provides a camera target from this object's RectTransform by adding a RectTransformCameraTarget
 * in Awake and returning it as the property, so TryGetProperty fails before Awake. In the editor
 * it draws the rect as a plane gizmo.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.CameraTools;

[RequireComponent(typeof(RectTransform))]
public class SlugThreeCameraTarget : MonoBehaviour, IPropertySource<ICameraTargetInfoSource> {
    void Awake() {
        Property = gameObject.AddComponent<RectTransformCameraTarget>();
    }

    public ICameraTargetInfoSource Property {
        get; private set;
    }

    void OnDrawGizmos() {
        var rect = GetComponent<RectTransform>();
        if (rect != null) {
            CameraUtility.DrawPlaneGizmo(rect.rect, transform, transform.rotation.eulerAngles);
        }
    }

    public bool TryGetProperty(out ICameraTargetInfoSource result) {
        result = Property;
        return result != null;
    }
}
