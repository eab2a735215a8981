/*
 * One draggable icon in the turn queue. Factory instantiates it and gives it a controller and data
 * source. Start snaps to the controller's target position if asked, and Update otherwise glides
 * there. Drag handlers keep DragInfo for IconQueue to read and may pin the node to the pointer;
 * ending a drag raises DroppedNode, then clears DragInfo.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Behavior for an instantiated player turn queue node.
/// Some data about this node instance is cached somewhere shared within the queue.
/// </summary>
public class PlayerTurnUINode : SwitchBladeBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    [System.Serializable]
    public class PlayerTurnEvent : UnityEvent { }
    [System.Serializable]
    public class NodeDragEvent : UnityEvent<NodeDragInfo> { }

    public NodeDragEvent DroppedNode;
    public PlayerTurnEvent ClickedNode;

    public IPlayerTurnUINodeDataSource DataSource { get; private set; }

    /// <summary>
    /// A drag starts only when both this flag and DataSource.CanDrag are true.
    /// </summary>
    public bool EnableDrag = true;

    IPlayerTurnUINodeController Controller;

    Button ParentButton;

    /// <summary>
    /// Non-null only between an accepted begin-drag and the end of that drag; IconQueue scans for
    /// it to find the dragged node.
    /// </summary>
    public NodeDragInfo? DragInfo { get; private set; }

    public struct NodeDragInfo
    {
        public Vector2 DragScreenPosition;
        public bool DragIsOverUIObject;
    }

    public struct PlayerTurnUINodeInfo
    {
        public PlayerTurnUINode Prefab;
        public IPlayerTurnUINodeController Controller;
        public IPlayerTurnUINodeDataSource DataSource;
    }

    public class Factory : ISwitchBladeObjectFactory<PlayerTurnUINodeInfo, PlayerTurnUINode>
    {
        SimplePrefabFactory PrefabFactory;
        public Factory(SimplePrefabFactory factory)
        {
            PrefabFactory = factory;
        }
        public PlayerTurnUINode Create(PlayerTurnUINodeInfo param)
        {
            var node = PrefabFactory.Instantiate<PlayerTurnUINode>(param.Prefab);
            node.Controller = param.Controller;
            node.DataSource = param.DataSource;
            return node;
        }
    }

    void Start()
    {
        this.InjectFields();

        // Controller is set by Factory right after Instantiate, which comes before Start.
        if (Controller.SnapOnStart) transform.position = Controller.TargetPosition;
    }



    Vector3 CurrentVelocity = Vector3.zero;
    void Update()
    {
        // SmoothDamp eases toward the target with a 0.1 second smoothing time. It is skipped only
        // while a drag is on and the data source lets the pointer own the position.
        if (DragInfo == null || !DataSource.DraggingOverridesPosition) transform.position = Vector3.SmoothDamp(transform.position, Controller.TargetPosition, ref CurrentVelocity, 0.1f);
    }



    #region Click/Drag Event Handling

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (DataSource.CanDrag && EnableDrag) {
            DragInfo = InfoForData(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (DragInfo != null) {
            if (DataSource.DraggingOverridesPosition) {
                transform.position = eventData.position;
            }
            DragInfo = InfoForData(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // DroppedNode gets the final pointer data before DragInfo is cleared.
        DroppedNode.Invoke(InfoForData(eventData));
        DragInfo = null;
    }

    NodeDragInfo InfoForData(PointerEventData data)
    {
        return new NodeDragInfo {
            DragIsOverUIObject = Controller.GameObjectBelongsToQueue(data.pointerCurrentRaycast.gameObject),
            DragScreenPosition = data.position
        };
    }


    public void OnClick()
    {
        ClickedNode.Invoke();
    }

    #endregion
}
