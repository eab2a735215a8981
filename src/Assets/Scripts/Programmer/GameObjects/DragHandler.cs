/*
 * Turns pointer drags on this object into a fling point on the horizontal plane through its
 * position. OnDrag stores the latest screen position, and Update keeps reprojecting it, so the
 * point follows camera motion even when the pointer is still. GetDragResult moves the point into
 * local space, clamps it to MaxFlingDist and applies a two-threshold dead zone. OnEndDrag raises
 * OnDragFinished with that result when it is valid, then clears all drag state. OnSelected fires
 * as soon as a drag may begin.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class DragHandler : MonoBehaviour, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler {
    /// <summary>
    /// Longest allowed fling in local units; drags farther out are clamped to this length.
    /// </summary>
    public float MaxFlingDist = 2f;
    /// <summary>
    /// A drag first counts once it passes OuterDeadZone. After that it stays valid down to
    /// InnerDeadZone, so jitter near the edge does not switch it on and off.
    /// </summary>
    public float OuterDeadZone = 0.5f;
    public float InnerDeadZone = 0.3f;
    
	public UnityEvent OnSelected = new UnityEvent ();
	public DragEvent OnDragFinished = new DragEvent ();

    [Serializable] public class DragEvent : UnityEvent<DragResult> {}
    [Serializable] public struct DragResult {
        public Vector3 DragPoint;
    }

    /// <summary>
    /// World-space projection of the pointer, or null when there is no drag or the ray cannot reach
    /// the plane.
    /// </summary>
    Vector3? DragPoint = null;
    
    Vector2? LastScreenPosition = null;
    /// <summary>
    /// Set once the drag passes OuterDeadZone, which makes InnerDeadZone the active threshold until
    /// the flag is cleared.
    /// </summary>
    bool ClearedOuterDeadZone = false;

	public void OnDrag (PointerEventData eventData)
	{
        LastScreenPosition = eventData.position;
        UpdateDrag();
    }


    void Update () {
        UpdateDrag();
    }
    void UpdateDrag() {
        if(LastScreenPosition != null) {
            var screenPos = LastScreenPosition.Value;
            var camera = Camera.main;
            //Projects the current touch onto the horizontal plane through our transform position.
            Ray ray = camera.ScreenPointToRay(screenPos);
            var rayOri = ray.origin;
            // The ray meets the plane only when it heads toward it. For example, if the camera is
            // above the plane (sign +1), the ray must point downward (negative y).
            float sign = Mathf.Sign(rayOri.y - transform.position.y);
            if (Mathf.Sign(ray.direction.y) != sign) {
                DragPoint = projectPos(camera, screenPos);
            } else {
                DragPoint = null;
            }
        }
    }

    Vector3 projectPos(Camera c, Vector2 screenPos) {
		Ray ray = c.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y));
        float a, b;
        Vector3 targetPos;
        // a is the vertical gap from the ray origin to the plane, and b is the ray length that
        // covers it. With origin y 10, plane y 0 and direction y -0.5, b is 20, landing at y 0.
        a = transform.position.y - ray.origin.y;
        b = a / ray.direction.y;
        
        targetPos = new Vector3(
                ray.origin.x + ray.direction.x * b,
                ray.origin.y + ray.direction.y * b,
                ray.origin.z + ray.direction.z * b);
        
        return targetPos;
    }

	public void OnInitializePotentialDrag (PointerEventData eventData)
	{
		OnSelected.Invoke ();
	}

	public void OnEndDrag (PointerEventData eventData)
	{
        // Computing the result before the reset below is required, because the reset clears
        // DragPoint.
        var dr = GetDragResult();
        if(dr != null) {
            OnDragFinished.Invoke(dr.Value);
        }
        // Clearing these ends reprojection in Update and makes IsHumanCurrentlyDragging false.
        DragPoint = null;
        LastScreenPosition = null;
        ClearedOuterDeadZone = false;
	}

    public DragResult? CurrentDrag {
        get {
            return GetDragResult();
        }
    }

    /// <summary>
    /// True whenever a projected point exists, even inside the dead zone, where CurrentDrag is
    /// null.
    /// </summary>
    public bool IsHumanCurrentlyDragging {
        get {
            return DragPoint != null;
        }
    }
    
    DragResult? GetDragResult() {
        if (DragPoint != null) {
            // Clamping is done in local space, so MaxFlingDist and both dead zones are measured in
            // this object's local units.
            Vector3 localDrag = Vector3.ClampMagnitude(transform.worldToLocalMatrix.MultiplyPoint3x4(DragPoint.Value), MaxFlingDist);
            // With the defaults, a fresh drag of length 0.4 is ignored and one of 0.6 is accepted.
            // After that, 0.4 still counts until the drag drops to 0.3 or below.
            if ((ClearedOuterDeadZone && localDrag.magnitude > InnerDeadZone) || localDrag.magnitude > OuterDeadZone) {
                // Because the flag changes here, every read of CurrentDrag also advances the
                // dead-zone state.
                ClearedOuterDeadZone = true;
                // The clamped local point is mapped back to world space for the result.
                var adjustedPoint = transform.localToWorldMatrix.MultiplyPoint3x4(localDrag);
                return new DragResult { DragPoint = adjustedPoint };
            }else{
                ClearedOuterDeadZone = false;
            }
        }
        return null;
    }
}
