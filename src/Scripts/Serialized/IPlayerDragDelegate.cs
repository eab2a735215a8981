using UnityEngine;

public interface IPlayerDragDelegate
{
    void CompletedDrag(Vector3 direction, float power);
}
