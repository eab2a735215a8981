/*
 * Spawned node that grants a loot box and records that it was taken. ApplyLootBox picks Loot on a
 * story's first run and SubsequentLoot on later runs, gives it to the inventory, shows a loot
 * report and marks the node's story element complete. IsLootAvailable reports whether that loot is
 * still there to take, and LootNodeAvailabilityObserver polls it to switch visuals.
 */
using UnityEngine;
using System.Linq;
using System;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.AnimParameters;
using DALRARA.SwitchBlade.Util.Lenses;


// Special node in the worldgraph that shows a panel which the player can pickup loot from.
public class GraphLootNode : SwitchBladeInitializableBehaviour, IWGStoryProvider, IWGStoryElementProvider, IWaypointProvider
{
    // Provided by the StorySwitch.
    [NonSerialized]
    public LootBox Loot;
    [NonSerialized]
    public LootBox SubsequentLoot;

    // Story element providers.
    public string WaypointId { get; set; }
    public string StoryElementId { get; set; }
    public string StoryId { get; set; }

    // Injected.
    [SwitchBladeInject] PlayerInventory Inventory;
    [SwitchBladeInject] WGStoryManager StoryManager;
    [SwitchBladeInject] IWGReadableStoryProvider ReadableStory;
    [SwitchBladeInject] WorldGraph Graph;
    [SwitchBladeInject] ISwitchBladeObjectFactory<PopulateLootReport.LootReportInfo, PopulateLootReport> LootReportFactory;
    /// <summary>
    /// Optional, so analytics reporting is skipped when no service was injected.
    /// </summary>
    [SwitchBladeInjectOptional] SlugThreeAnalyticsService AnalyticsService;


    // SwitchBladeBehaviour methods:------------------------------------------------------------

    protected override void Initialized()
    {
        base.Initialized();
        this.InjectFields();

        // Runs the enabled-stage hook at once when the component is already active and enabled at
        // initialization.
        if (isActiveAndEnabled)
        {
            InitializedThenEnabled();
        }
    }

    protected override void InitializedThenEnabled()
    {
        base.InitializedThenEnabled();
    }


    // Public API:------------------------------------------------------------------------------

    public void ApplyLootBox()
    {
        Initialize();
        var storyCompletions = StoryManager.ObservableStory.GetTotalStoryCompletions(StoryId);
        // Example: zero completions selects Loot; one or more selects SubsequentLoot.
        var loot = storyCompletions == 0 ? Loot : SubsequentLoot;
        if (loot != null)
        {
            // The story snapshot lock is held until the report is dismissed, then released
            // together with destroying the report.
            var lockLens = Graph.RequestLockStorySnapshot();
            var result = Inventory.ProcessLoot(loot);
            if (AnalyticsService != null)
            {
                AnalyticsService.ReportLoot(AnalyticsLootSource.loot_reward, result);
            }

            var report = LootReportFactory.Create(
                new PopulateLootReport.LootReportInfo(result));

            report.IsDismissed.Done(() =>
                    {
                        report.Destroy();
                        lockLens.Finish();
                    });
        }

        // Runs even when no loot was chosen, so the element is completed either way.
        using (var element = StoryManager.GetCompletableStoryElement(StoryId, StoryElementId))
        {
            element.CompleteStoryElement();
        }
    }


    public bool IsLootAvailable
    {
        get
        {
            // Determine if the loot has been consumed.
            var isConsumed = ReadableStory.Observer.GetStoryElementIsComplete(StoryId, StoryElementId);
            // A completed element means the loot was already taken.
            if (isConsumed)
            {
                return false;
            }

            // Determine if the loot exists at all.
            var storyCompletions = ReadableStory.Observer.GetTotalStoryCompletions(StoryId);
            // Uses the same first-run-or-later rule as ApplyLootBox, so the two stay in agreement.
            var loot = storyCompletions == 0 ? Loot : SubsequentLoot;
            return loot != null;
        }
    }
}
