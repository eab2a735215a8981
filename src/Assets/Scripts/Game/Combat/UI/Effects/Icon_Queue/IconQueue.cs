/*
 * Builds and runs a horizontal queue of draggable icons fed by an IIconQueueDataSource.
 * Initialized creates two stretched child containers: a "Slots" row laid out by a
 * HorizontalLayoutGroup, and an "Icons" layer drawn above it. ReloadData destroys the old icons,
 * grows or hides slots to match the data, and spawns one PlayerTurnUINode per data node. Each node
 * asks its IconController for a TargetPosition: the slot at its index in NodeViews, with any
 * dragged node previewed in the highlighted slot. Update finds the dragged node and the slot under
 * the pointer each frame, and a drop on a slot reorders NodeViews when the data source allows
 * rearranging.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class IconQueue : SwitchBladeInitializableBehaviour {
    /// <summary>
    /// Per-node controller that ties one node to the queue's shared lists, so the node's position
    /// follows list order.
    /// </summary>
    private class IconController : IPlayerTurnUINodeController {
        public IconQueue Parent;
        public PlayerTurnUINode Node;
        public bool SnapNodeOnStart;
        List<PlayerTurnUINode> PreviewingNodes = new List<PlayerTurnUINode>();

        public bool SnapOnStart { get { return SnapNodeOnStart; } }

        /// <summary>
        /// Walks up from o through its parents. Returns true when o or any ancestor is this queue's
        /// own transform.
        /// </summary>
        public bool GameObjectBelongsToQueue(GameObject o) {
            if (o == null) return false;
            for (var t = o.transform; t != null; t = t.transform.parent)
                if (t == Parent.gameObject.transform) return true;
            return false;
        }

        /// <summary>
        /// Copies NodeViews into PreviewingNodes, applies the pending drag move, reads the slot at
        /// this node's index, then clears the copy. Example: with A, B, C and A dragged over slot
        /// 2, the order becomes B, C, A, so C targets slot 1.
        /// </summary>
        public Vector3 TargetPosition {
            get {
                PreviewingNodes.AddRange(Parent.NodeViews);
                
                //Move the dragged node into the target square before getting our final position
                if (Parent.HighlightedSlot != null && Parent.DataSource.CanRearrange) {
                    var oldIndex = PreviewingNodes.IndexOf(Parent.CurrentDrag);
                    var toIndex = Parent.HighlightedSlot.Value;
                    PreviewingNodes.RemoveAt(oldIndex);
                    PreviewingNodes.Insert(toIndex, Parent.CurrentDrag);
                }

                // Needs at least as many slots as nodes; AdjustSlots grows Slots to the node count
                // on each reload.
                var ret = Parent.Slots[PreviewingNodes.IndexOf(Node)].transform.position;

                PreviewingNodes.Clear();

                return ret;
            }
        }
    }


    [SwitchBladeInject]
    IIconQueueDataSource DataSource;

    [SwitchBladeInject]
    SimplePrefabFactory Factory;

    public PlayerTurnQueueSlot SlotPrefab;
    public PlayerTurnUINode NodePrefab;
    public Transform NodeSpawnPosition;

    [SwitchBladeInject]
    ISwitchBladeObjectFactory<PlayerTurnUINode.PlayerTurnUINodeInfo, PlayerTurnUINode> NodeFactory;

    /// <summary>
    /// Node count at the previous reload. Nodes at or past this index are new and fly in from
    /// NodeSpawnPosition instead of snapping.
    /// </summary>
    int lastNodeCount = 0;

    GameObject SlotContainer;
    GameObject IconContainer;

    List<PlayerTurnQueueSlot> Slots = new List<PlayerTurnQueueSlot>();
    List<PlayerTurnUINode> NodeViews = new List<PlayerTurnUINode>();
    public IList<PlayerTurnUINode> Nodes { get { return NodeViews; } }

    PlayerTurnUINode CurrentDrag;
    /// <summary>
    /// Index of the active slot under the drag pointer, or null. It is recomputed by Update each
    /// frame and read by every IconController.
    /// </summary>
    int? HighlightedSlot;

    protected override void Initialized()
    {
        this.InjectFields();

        IconContainer = new GameObject("Icons");
        IconContainer.transform.SetParent(transform, false);
        var r = IconContainer.AddComponent<RectTransform>();
        r.anchorMin = Vector2.zero;
        r.anchorMax = Vector2.one;
        r.offsetMin = r.offsetMax = Vector2.zero;
        // ignoreLayout keeps any layout group on this object from positioning the icon layer;
        // icons place themselves.
        var le = IconContainer.AddComponent<LayoutElement>();
        le.ignoreLayout = true;
        // Update toggles blocksRaycasts on this group during drags.
        var cg = IconContainer.AddComponent<CanvasGroup>();
        cg.interactable = true;
        cg.blocksRaycasts = true;

        SlotContainer = new GameObject("Slots");
        SlotContainer.transform.SetParent(transform, false);
        var r2 = SlotContainer.AddComponent<RectTransform>();
        r2.anchorMin = Vector2.zero;
        r2.anchorMax = Vector2.one;
        r2.offsetMin = r2.offsetMax = Vector2.zero;
        var hlg = SlotContainer.AddComponent<HorizontalLayoutGroup>();
        hlg.spacing = 20;
        hlg.childForceExpandHeight = hlg.childForceExpandWidth = false;

        // The icon layer is ordered after the slots, so icons draw on top.
        IconContainer.transform.SetAsLastSibling();

        ReloadData();
    }

    void ClearData()
    {
        CurrentDrag = null;
        HighlightedSlot = null;
        NodeViews.Clear();

        // Only icons are destroyed here; slots are kept and reused by AdjustSlots.
        for (var i = IconContainer.transform.childCount - 1; i >= 0; i--) {
            var child = IconContainer.transform.GetChild(i);
            child.gameObject.GameplayDestroy();
            child.gameObject.SetActive(false);
        }
    }

    public void ReloadData()
    {
        Initialize();
        ClearData();

        AdjustSlots(DataSource.Nodes.Count);

        var i = 0;
        foreach (var node in DataSource.Nodes)
        {
            // Example: a reload from 3 nodes to 5 snaps indices 0 to 2, while 3 and 4 start at
            // NodeSpawnPosition and glide.
            var snapToSlot = true;
            if (i >= lastNodeCount) {
                snapToSlot = false;
            }
            InstantiatePrefab(DataSource.GenerateView(i), node, snapToSlot);
            i++;
        }
        lastNodeCount = DataSource.Nodes.Count;
    }

	/// <summary>
	/// Slots are never destroyed. New ones are added until the count reaches targetLength, and
	/// those past it are deactivated, so shrinking from 5 to 3 hides slots 3 and 4.
	/// </summary>
	void AdjustSlots(int targetLength)
	{
		while (Slots.Count < targetLength)
		{
			var slot = Factory.Instantiate<PlayerTurnQueueSlot>(SlotPrefab);
			slot.name = "Slot" + Slots.Count;
			// A fresh local in each loop pass, so each drop listener keeps its own slot index.
			int slotIndex = Slots.Count;
			slot.transform.SetParent(SlotContainer.transform, false);
			slot.OnDropped.AddListener((GameObject go) => {
				PlayerTurnUINode node = go.GetComponent<PlayerTurnUINode>();
				if (node != null && DataSource.CanRearrange)
				{
					MoveToSlot(node, slotIndex);
				}
			});

			Slots.Add(slot);
		}

		for (var i = Slots.Count - 1; i >= 0; i--)
		{
			var targetState = i < targetLength;
			if (Slots[i].gameObject.activeSelf != targetState)
			{
				Slots[i].gameObject.SetActive(targetState);
			}
		}
	}

    void InstantiatePrefab(GameObject art, IPlayerTurnUINodeDataSource dataSource, bool snapToSlot = true)
    {
        // The controller is made before the node and its Node is set afterwards; the node reads
        // the controller only from Start onward.
        var controller = new IconController { Parent = this };
        var node = NodeFactory.Create(new PlayerTurnUINode.PlayerTurnUINodeInfo { DataSource = dataSource, Controller = controller, Prefab = NodePrefab });
        node.transform.SetParent(IconContainer.transform, false);
        controller.Node = node;
        node.ClickedNode.AddListener(() =>
        {
            // The index is looked up in DataSource.Nodes at click time, not captured when the node
            // is made.
            DataSource.NodeWasClicked(DataSource.Nodes.IndexOf(dataSource));
        });
        node.DroppedNode.AddListener((PlayerTurnUINode.NodeDragInfo HitInfo) =>
        {
            DataSource.NodeWasDropped(DataSource.Nodes.IndexOf(dataSource), HitInfo);
        });

        art.transform.SetParent(node.transform, false);
        art.transform.localPosition = Vector3.zero;

        controller.SnapNodeOnStart = snapToSlot;
        
        // Without NodeSpawnPosition, new nodes stay wherever the factory placed them and then
        // glide to their slot.
        if (!snapToSlot && NodeSpawnPosition != null) {
            node.transform.position = NodeSpawnPosition.position;
        }

        NodeViews.Add(node);
    }

    /// <summary>
    /// Recomputes the drag state from scratch each frame; the first node with DragInfo is taken as
    /// the dragged one.
    /// </summary>
    void Update()
    {
        //Compute some state
        CurrentDrag = null;
        var CurrentDataPosition = Vector2.zero;
        foreach (var node in NodeViews)
        {
            if (node.DragInfo != null)
            {
                CurrentDrag = node;
                CurrentDataPosition = node.DragInfo.Value.DragScreenPosition;
                break;
            }
        }
        // While a drag is on, icons stop blocking raycasts, so the pointer reaches the slots below
        // and their OnDrop fires.
        IconContainer.GetComponent<CanvasGroup>().blocksRaycasts = CurrentDrag == null;

        HighlightedSlot = null;
        if (CurrentDrag != null) {
            for (var i = 0; i < Slots.Count; i++) {
				var slot = Slots[i];
				var rt = slot.GetComponent<RectTransform>();
                // Maps the drag position through each slot's world-to-local matrix and tests it
                // against the slot rect. If rects overlap, the later slot wins.
                var relativePoint = rt.worldToLocalMatrix.MultiplyPoint3x4(CurrentDataPosition);
                if (slot.gameObject.activeSelf && rt.rect.Contains(relativePoint)) {
                    HighlightedSlot = i;
                }
            }
        }
    }

    /// <summary>
    /// Changes only the order of NodeViews; DataSource is not told. Nodes then glide to their new
    /// slots through TargetPosition.
    /// </summary>
    void MoveToSlot(PlayerTurnUINode node, int toSlot)
    {
        var index = NodeViews.IndexOf(node);
        if (index >= 0) {
            NodeViews.RemoveAt(index);
            NodeViews.Insert(toSlot, node);
        }
    }

}
