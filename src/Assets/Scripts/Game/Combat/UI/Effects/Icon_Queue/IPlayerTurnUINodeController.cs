using UnityEngine;

public interface IPlayerTurnUINodeController {
    bool SnapOnStart { get; }
    Vector3 TargetPosition { get; }
    bool GameObjectBelongsToQueue(GameObject o);
}
