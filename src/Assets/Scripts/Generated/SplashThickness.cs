/// <summary>
/// The splash thickness information.
/// </summary>
public struct SplashThickness {
    /// <summary>
    /// The thickness.
    /// </summary>
    public float Thickness;

    /// <summary>
    /// Initializes a new instance of the <see cref="SplashThickness"/> struct.
    /// </summary>
    public SplashThickness (float thickness) {
        // Consumers hold this as nullable, where null means no splash to draw.
        Thickness = thickness;
    }
}
