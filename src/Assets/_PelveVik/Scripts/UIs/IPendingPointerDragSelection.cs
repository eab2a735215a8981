using UnityEngine;

public interface IPendingPointerDragSelection
{
    Vector2? ScreenPosition { set; }
    void Cancel();
    void Select();
}
