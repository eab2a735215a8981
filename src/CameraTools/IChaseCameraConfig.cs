namespace DALRARA.SwitchBlade.CameraTools {
    public interface IChaseCameraConfig {
        int? OffsetLayer { get; }
        float Priority { get; }
        ICameraConfig HandleConfig { get; }
        ICameraTargetInfoSource Target { get; }
        bool JumpToOnStart { get; }
    }
}
