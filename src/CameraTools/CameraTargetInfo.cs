using UnityEngine;

namespace DALRARA.SwitchBlade.CameraTools {
    // The framing a camera target asks for: the centre and angle of the captured rect, its aspect and diagonal.
    // An additive target is an offset on top of the layers beneath it.
    public struct CameraTargetInfo {
        public Vector3 CapturePosition;
        public Vector3 CaptureEulers;
        public float CaptureAspect;
        public float CaptureDiagonal;
        public bool IsAdditive;
    }
}
