using UnityEngine;

namespace DALRARA.SwitchBlade.Util {

    public interface IScrollAgentCoordinateService {
        Rect FrameBounds { get; }
        float MinMagnification { get; }
        float MaxMagnification { get; }
        Vector2 BaseFrameSize { get; }
        Vector3 FrameToWorld (Vector2 pos);
        Vector2 WorldToFrame (Vector3 pos);
    }
}
