public interface ISplashDamageUIInfo {
    TargetUIInfo? SplashDamageUIInfo { get; }
}
