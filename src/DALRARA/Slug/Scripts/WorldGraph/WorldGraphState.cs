using System.Collections.Generic;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Lenses;
using UnityEngine;

// Runs the world map once WorldGraph has built its container: scans the path graph, puts a node on every
// waypoint, activates the current story and spawns the player at its waypoint. A waypoint held by a
// navigation lock blocks the graph beyond it (flooded from the entrance waypoint). The waypoint the player
// stands on is the selected one, and is saved as the player's locale (first on arrival in the scene).
public class WorldGraphState : MonoBehaviour, IWorldGraphNodeSelectionDelegate
{
    [SwitchBladeInject] private WorldGraph Graph;
    [SwitchBladeInject] private WorldGraphGenerator Generator;
    [SwitchBladeInject] private ISwitchBladeObjectFactory<string, Vector3, WorldGraphNode> NodeFactory;
    [SwitchBladeInject] private ISwitchBladeObjectFactory<Vector3, WorldPlayerCharacter> PlayerFactory;
    [SwitchBladeInject] private WGStory.Factory StoryFactory;
    [SwitchBladeInject] private WorldConstants Constants;

    Dictionary<string, WorldGraphNode> Nodes = new Dictionary<string, WorldGraphNode>();
    Dictionary<string, LensManager<Lens>> NavigationLocks = new Dictionary<string, LensManager<Lens>>();
    WorldGraphUpdatableData BlockingInfoData;
    WorldPlayerCharacter Player;
    string SelectedWaypoint;
    bool IsRefreshingBlockingInfo;
    bool IsReady;
    float ReadyTime;

    WorldGraphUpdatableData BlockingInfo
    {
        get
        {
            if (BlockingInfoData == null) {
                BlockingInfoData = new WorldGraphUpdatableData(Graph.InitialEntranceWaypoint);
            }
            return BlockingInfoData;
        }
    }

    public void Begin()
    {
        Generator.Scan().Done(() => {
            foreach (string id in Generator.AvailableWaypoints) {
                Vector3 position;
                if (Generator.TryGetPositionForWaypoint(id, out position)) {
                    Nodes[id] = NodeFactory.Create(id, position);
                }
                UpdateBlocking(id);
            }
            foreach (Vector3 position in Generator.AnonymousWaypoints) {
                NodeFactory.Create(null, position);
            }

            StoryFactory.Create(Graph.StoryId).Activate();

            Vector3 start;
            if (!Generator.TryGetPositionForWaypoint(Graph.InitialPlayerWaypoint, out start)) {
                Generator.TryGetPositionForWaypoint(Graph.InitialEntranceWaypoint, out start);
            }
            Player = PlayerFactory.Create(start);

            RefreshBlockingInfo();
        });
    }

    void RefreshBlockingInfo()
    {
        IsRefreshingBlockingInfo = true;
        BlockingInfo.MarkClean();
        Generator.RefreshWithBlockingInfo(BlockingInfo)
            .Fail(e => Debug.LogError(e.Message))
            .Always(() => {
                IsRefreshingBlockingInfo = false;
                if (!IsReady) {
                    ReadyTime = Time.time;
                }
                IsReady = true;
            });
    }

    void Update()
    {
        if (!IsReady) {
            return;
        }
        if (BlockingInfo.IsDirty && !IsRefreshingBlockingInfo) {
            RefreshBlockingInfo();
        }
        UpdateSelectedWaypoint();

        // The map opened on the story as it was before the last scene; after a moment, show it as it is.
        if (Graph.NeedsTransitionToCurrentStoryState() && Time.time - ReadyTime >= Constants.WorldGraphStoryUpdateDelay) {
            Graph.TransitionToCurrentStoryState();
        }
    }

    void UpdateSelectedWaypoint()
    {
        string selected = null;
        if (Player.CurrentMoveType == null) {
            foreach (string id in Nodes.Keys) {
                if (Vector3.Distance(Nodes[id].transform.position, Player.transform.position) <= Player.MinSeekDistance) {
                    selected = id;
                    break;
                }
            }
        }
        if (selected != SelectedWaypoint) {
            SelectedWaypoint = selected;
            if (selected != null) {
                Graph.UpdateWaypoint(Graph.InitialEntranceWaypoint, selected);
            }
        }
    }

    void UpdateBlocking(string waypointId)
    {
        LensManager<Lens> locks;
        BlockingInfo.SetWaypointBlocking(waypointId, NavigationLocks.TryGetValue(waypointId, out locks) && locks.AnyLensesExist());
    }

    public ILens CreateLockNavigationLens(string waypointId)
    {
        LensManager<Lens> locks;
        if (!NavigationLocks.TryGetValue(waypointId, out locks)) {
            locks = new LensManager<Lens>();
            NavigationLocks.Add(waypointId, locks);
        }
        Lens lens = locks.CreateLens();
        lens.Always(() => UpdateBlocking(waypointId));
        UpdateBlocking(waypointId);
        return lens;
    }

    public WorldGraphNode GetWaypoint(string waypointId)
    {
        WorldGraphNode node;
        Nodes.TryGetValue(waypointId, out node);
        return node;
    }

    public bool IsWaypointSelected(string waypointId)
    {
        return waypointId != null && waypointId == SelectedWaypoint;
    }

    public bool TryTravelToWaypoint(Vector3 position, string waypointId)
    {
        return TrySeek(position, waypointId, false);
    }

    public bool TryRunToWaypoint(Vector3 position, string waypointId)
    {
        return TrySeek(position, waypointId, true);
    }

    bool TrySeek(Vector3 position, string waypointId, bool run)
    {
        if (Player == null || !Player.IsMovementHumanControlled) {
            return false;
        }
        if (waypointId != null && !Generator.IsWaypointWalkable(waypointId)) {
            return false;
        }
        Player.SeekPosition(position, run);
        return true;
    }
}
