/*
 * Smoothing settings for one camera axis, a smooth time and a maximum velocity, exposed read-only
 * through ICameraConfigDimension.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.CameraTools;
using System;

[Serializable]
public class SlugThreeCameraConfigDimension : ICameraConfigDimension {
    public float SmoothTime;
    public float MaxVelocity;

    public SlugThreeCameraConfigDimension (float SmoothTime, float MaxVelocity) {
        this.SmoothTime = SmoothTime;
        this.MaxVelocity = MaxVelocity;
    }
    /// <summary>
    /// Without arguments both values start at zero.
    /// </summary>
    public SlugThreeCameraConfigDimension() {
        SmoothTime = 0.0f;
        MaxVelocity = 0.0f;
    }

    float ICameraConfigDimension.SmoothTime { get { return SmoothTime; } }
    float ICameraConfigDimension.MaxVelocity { get { return MaxVelocity; } }
}
