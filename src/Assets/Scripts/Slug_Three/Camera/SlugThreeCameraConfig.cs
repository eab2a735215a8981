/*
 * Serializable camera settings edited in the inspector and handed out as ICameraConfig: move, zoom
 * and rotate dimensions plus time scaling and layering flags. The interface exposes them
 * read-only, with AdjustToLowerLayers and ShiftBeneathHigherLayers surfaced as
 * AdjustToPreviousLayers and ShiftBeneathSubsequentLayers.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.CameraTools;
using System;

[Serializable]
public class SlugThreeCameraConfig : ICameraConfig {
    // This cannot be a property readonly because of FullInspector (very unfortunate)
    public SlugThreeCameraConfigDimension Move;
    public SlugThreeCameraConfigDimension Zoom;
    public SlugThreeCameraConfigDimension Rotate;
    public bool IgnoreTimeScaling;
    public bool AdjustToLowerLayers;
    public bool ShiftBeneathHigherLayers;

    ICameraConfigDimension ICameraConfig.Move {
        get {
            return Move;
        }
    }
    ICameraConfigDimension ICameraConfig.Zoom {
        get {
            return Zoom;
        }
    }
    ICameraConfigDimension ICameraConfig.Rotate {
        get {
            return Rotate;
        }
    }
    bool ICameraConfig.IgnoreTimeScaling {
        get {
            return IgnoreTimeScaling;
        }
    }
    public bool AdjustToPreviousLayers  {
        get {
            return AdjustToLowerLayers;
        }
    }
    public bool ShiftBeneathSubsequentLayers {
        get {
            return ShiftBeneathHigherLayers;
        }
    }
}
