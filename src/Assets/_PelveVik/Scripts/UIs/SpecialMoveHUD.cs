/*
 * Shows the friendly player's hand of special moves as an icon queue, and turns dragging an icon
 * into highlighting and then selecting that move. Each Update swaps the queue for a reload button
 * when deck and hand are both empty and the encounter does not draw from the discard pile. It
 * rebuilds the cached node data when the hand changes, finds the dragged node, and keeps one
 * pending selection from SpecialMoveDelegate in step with it. Dropping a node outside UI commits
 * that selection.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DALRARA.SwitchBlade.LocalizationTools;
using DALRARA.SwitchBlade.Util;

public class SpecialMoveHUD : SwitchBladeInitializableBehaviour, IIconQueueDataSource
{
    [SwitchBladeInject]
    private CombatState State;

    [SwitchBladeInject]
    private ISpecialMoveHUDInfo Info;

    [SwitchBladeInject]
    private ISpecialMoveDelegate SpecialMoveDelegate;

    [SwitchBladeInject]
    private CombatEncounter Encounter;

    [SwitchBladeInject]
    private ISwitchBladeObjectFactory<SlugPower, SlugPowerInfoDisplay>
        InfoDisplayFactory;

    [SwitchBladeInject]
    private ISwitchBladeObjectFactory<SpecialMoveHUDIcon.SpecialMoveHUDIconInfo, SpecialMoveHUDIcon>
        IconFactory;

    [SwitchBladeInject]
    private LocalizationService LocalizationService;

    [SerializeField]
    private IconQueue Queue;

    [SwitchBladeInject]
    private CombatConstants Constants;

    [SerializeField]
    private GameObject ReloadButton;

    [SerializeField]
    public SpecialMoveHUDIcon IconPrefab;

    /// <summary>
    /// Screen point handed to the pending selection; null while nothing is dragged or the drag is
    /// over UI, and reset every Update.
    /// </summary>
    private Vector2? DragPosition;
    private int? SelectedSpecialMoveIndex;
    /// <summary>
    /// Pending selection owned by this HUD; it is cancelled when the highlighted index changes or
    /// selected on drop, then cleared.
    /// </summary>
    private IPendingPointerDragSelection SelectedMove;
    private bool IsDragged;

    private List<IconInfo> CurrentInfos = new List<IconInfo>();

    protected override void Initialized()
    {
        this.InjectFields();
    }

    void Update()
    {
        bool isDeckEmpty = State.FriendlyState.Deck.CardsInDeck.Count == 0;
        if (isDeckEmpty && State.FriendlyState.Deck.CardsInHand.Count == 0 && !Encounter.DrawFromDiscardPile)
        {
            Queue.gameObject.SetActive(false);
            ReloadButton.SetActive(true);
        }
        else
        {
            Queue.gameObject.SetActive(true);
            ReloadButton.SetActive(false);
        }

        // Compares cards in order, so any change to the hand, including a reorder, rebuilds every
        // node, while an unchanged hand keeps the existing icons.
        if (!CurrentInfos.Select(o => o.Info).SequenceEqual(State.FriendlyState.Deck.CardsInHand))
        {
            CurrentInfos = State.FriendlyState.Deck.CardsInHand.Select(o => new IconInfo()
            {
                Info = o,
                Parent = this,
            }).ToList();
            Queue.ReloadData();
        }

        DragPosition = null;
        int? specialMoveIndex = null;

        // Scans from the last node back and stops at the first highlightable dragged node; relies
        // on Queue.Nodes lining up index for index with CurrentInfos.
        for (var i = Queue.Nodes.Count - 1; i >= 0; i--)
        {
            var node = Queue.Nodes[i];
            if (node.DragInfo != null && Info.CanHighlightSpecialMove(CurrentInfos[i].Info))
            {
                specialMoveIndex = i;
                if (!node.DragInfo.Value.DragIsOverUIObject)
                {
                    // Lifts the point above the finger by an inch offset converted to pixels: 0.5
                    // inch at 320 dpi adds 160.
                    DragPosition = new Vector2(
                        node.DragInfo.Value.DragScreenPosition.x,
                        node.DragInfo.Value.DragScreenPosition.y + Constants.TouchYOffsetInches * Screen.dpi);
                }

                break;
            }
        }

        // GetValueOrDefault alone would treat null and index 0 as equal, so the second test
        // catches a switch between no node and node 0.
        if (specialMoveIndex.GetValueOrDefault() != SelectedSpecialMoveIndex.GetValueOrDefault()
            || (specialMoveIndex == null != (SelectedSpecialMoveIndex == null)))
        {
            SelectedSpecialMoveIndex = specialMoveIndex;
            if (SelectedMove != null)
            {
                SelectedMove.Cancel();
                SelectedMove = null;
            }

            if (SelectedSpecialMoveIndex != null)
            {
                SelectedMove = SpecialMoveDelegate.TryHighlightSpecialMove(CurrentInfos[SelectedSpecialMoveIndex.Value].Info);
                IsDragged = true;
            }
            else
            {
                IsDragged = false;
            }
        }

        if (SelectedMove != null)
        {
            // Forwards the latest point every frame, including null while the drag is over UI.
            SelectedMove.ScreenPosition = DragPosition;
        }
    }

    /// <summary>
    /// Node data for one card: always draggable, never expanded, and available only while the move
    /// can be highlighted.
    /// </summary>
    private class IconInfo : IPlayerTurnUINodeDataSource
    {
        public SpecialMoveHUD Parent;
        public SlugPower Info;

        public bool IsExpanded { get { return false; } }
        public bool CanDrag { get { return true; } }
        public bool IsAvailable { get { return Parent.Info.CanHighlightSpecialMove(Info); } }
        public bool DraggingOverridesPosition { get { return false; } }
    }

    #region IIconQueueDataSource implementation
    public IIconQueueDataSource Property { get { return this; } }

    /// <summary>
    /// Builds the icon for CurrentInfos[idx] with its portrait, a dictionary holding the name
    /// localized from the slugpowers table and the base cost, and a plain description such as "X
    /// (3)" for a move named X costing 3.
    /// </summary>
    public GameObject GenerateView(int idx)
    {
        Initialize();

        var icon = IconFactory.Create(new SpecialMoveHUDIcon.SpecialMoveHUDIconInfo()
        {
            Prefab = IconPrefab,
            Sprite = new SpriteDescriptionSource()
            {
                SpriteDescription = CurrentInfos[idx].Info.Portrait,
            },
            DescDict = new DescriptionDictionary()
            {
                DescDictionary = new Dictionary<string, string>()
                {
                    { "name", LocalizationService.GetLocalizedString(CurrentInfos[idx].Info.Name, "slugpowers") },
                    { "cost", CurrentInfos[idx].Info.BaseManaCost.ToString() },
                },
            },
            Description = new ValueDescription<string>(
                CurrentInfos[idx].Info.Name + " (" + CurrentInfos[idx].Info.BaseManaCost + ")", null),
        });

        icon.transform.name = CurrentInfos[idx].Info.Name;
        return icon.gameObject;
    }

    public void NodeWasClicked(int idx)
    {
        InfoDisplayFactory.Create(CurrentInfos[idx].Info);
    }

    /// <summary>
    /// A drop over UI, or with nothing pending, leaves the selection for Update to cancel once the
    /// index changes.
    /// </summary>
    public void NodeWasDropped(int idx, PlayerTurnUINode.NodeDragInfo info)
    {
        if (!info.DragIsOverUIObject && SelectedMove != null)
        {
            DragPosition = info.DragScreenPosition;
            SelectedMove.Select();
            SelectedMove = null;
        }
    }

    public bool IsHorizontal { get { return true; } }
    public bool CanRearrange { get { return false; } }
    public bool IsUsingSpecial { get { return IsDragged; } }
    public IList<IPlayerTurnUINodeDataSource> Nodes { get { Initialize(); return CurrentInfos.Cast<IPlayerTurnUINodeDataSource>().ToList(); } }
    #endregion IIconQueueDataSource implementation
}
