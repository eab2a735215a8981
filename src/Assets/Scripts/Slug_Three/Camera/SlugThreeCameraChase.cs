/*
 * Supplies inspector-set settings to a ChaseCamera that it adds to its own GameObject, by
 * implementing IChaseCameraConfig. The chase component's enabled state follows this behaviour:
 * Awake copies it, OnEnable turns it on and OnDisable off. The offset layer comes from an optional
 * camera layer asset and the handle config from an optional property source, each null when unset.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.CameraTools;
using FullInspector;

public class SlugThreeCameraChase : BaseBehavior, IChaseCameraConfig {
    public bool JumpToOnStart;
    public bool IgnoreRotation;
    public float Priority;
    public SlugThreeCameraLayer CameraLayer;
    public IPropertySource<ICameraConfig> HandleConfig;
    public IPropertySource<ICameraTargetInfoSource> Target;
    private ChaseCamera Chase;

    public int? OffsetLayer {
        get {
            if(CameraLayer != null) {
                return CameraLayer.OverrideLayer;
            }
            return null;
        }
    }

    ICameraConfig IChaseCameraConfig.HandleConfig {
        get {
            if(HandleConfig != null) {
                return HandleConfig.Property();
            }
            return null;
        }
    }

    ICameraTargetInfoSource IChaseCameraConfig.Target {
        get {
            // Unlike HandleConfig there is no null check here, so Target must be assigned.
            return Target.Property();
        }
    }

    bool IChaseCameraConfig.JumpToOnStart {
        get {
            return JumpToOnStart;
        }
    }

    float IChaseCameraConfig.Priority {
        get {
            return Priority;
        }
    }

    protected override void Awake() {
        base.Awake();
        Chase = gameObject.AddComponent<ChaseCamera>();

        // Initialize in Awake, incase we are one of many active SlugThreeCameraChase
        Chase.enabled = enabled;
    }

    private void OnEnable() {
        if (IgnoreRotation) {
            // With IgnoreRotation set, enabling copies the main camera's current rotation onto
            // this transform.
            Chase.transform.rotation = UnityEngine.Camera.main.transform.rotation;
        }
        Chase.enabled = true;
    }

    private void OnDisable() {
        Chase.enabled = false;
    }
}
