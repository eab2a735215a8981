/*
 * Turns UI pointer events on this object into world input. Presses and clicks are forwarded
 * through OnClick as ClickResult values. DraggedScreenPosition follows the pointer from press or
 * drag start until pointer up or drag end, then returns to null.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class WorldInputController : MonoBehaviour,
    IPointerClickHandler, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler, IBeginDragHandler,
    IPointerDownHandler, IPointerUpHandler
{
    [System.Serializable] public class ClickEvent : UnityEvent<ClickResult> { }
    [System.Serializable]
    public struct ClickResult
    {
        public Vector2 ScreenCoordinates;
        public bool IsDoubleClick;
        public ClickResultType ResultType;
        public ClickResult(Vector2 coords, ClickResultType resultType, bool isDoubleClick)
        {
            ScreenCoordinates = coords;
            ResultType = resultType;
            IsDoubleClick = isDoubleClick;
        }
    }
    public enum ClickResultType { PointerDown, PointerClick, DragRelease };

    /// <summary>
    /// Unscaled time of the last click that did not complete a double click. It is null before any
    /// click.
    /// </summary>
    float? LastClickTime;

    public ClickEvent OnClick = new ClickEvent();

    // Drag control
    /// <summary>
    /// When dragging this will be non-null.
    /// </summary>
    public Vector2? DraggedScreenPosition { get; private set; }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Recording on press gives readers a position before any drag begins.
        DraggedScreenPosition = eventData.position;
        OnClick.Invoke(new ClickResult(eventData.position, ClickResultType.PointerDown, false));
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        bool isDoubleClick = false;

        if (LastClickTime != null)
        {
            var timeDiff = Time.unscaledTime - LastClickTime.Value;
            // Clicks under 0.3 s apart count as double, for example clicks at 1.00 s and 1.25 s.
            if (timeDiff < 0.3f)
            {
                isDoubleClick = true;
            }
        }

        OnClick.Invoke(new ClickResult(eventData.position, ClickResultType.PointerClick, isDoubleClick));
        // Clearing after a double click means a third click 0.1 s later is reported as single, not
        // as another double.
        LastClickTime = isDoubleClick ? (float?)null : Time.unscaledTime;
    }

    #region Dragging details

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        // To enable earlier
        eventData.useDragThreshold = false;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        DraggedScreenPosition = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Worth recording these twice
        DraggedScreenPosition = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        DraggedScreenPosition = null;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        DraggedScreenPosition = null;
    }

    #endregion
}
