public interface ITargetUIInfo {
    TargetUIInfo? TargetUIInfo { get; }
}
