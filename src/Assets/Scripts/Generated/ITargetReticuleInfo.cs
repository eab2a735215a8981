public interface ITargetReticuleInfo {
    TargetReticuleInfo? TargetReticuleInfo { get; }
}
