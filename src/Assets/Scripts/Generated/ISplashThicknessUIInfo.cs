public interface ISplashThicknessUIInfo {
    SplashThickness? SplashThickness { get; }
}
