using UnityEngine;
using DALRARA.SwitchBlade;


// A wrapper around BeginCavernProcedure, with additional information about where the player
// will be transported to plus scene data for when they arrive.
public class GraphTransport : SwitchBladeInitializableBehaviour, IWaypointProvider
{
    // Provided by the StorySwitch.
    public PlayerLocale Locale;

    BeginCavernProcedure Procedure;

    // IWaypointProvider.
    public string WaypointId { get; set; }

    [SwitchBladeInject] private IWGStoryProvider Story;
    [SwitchBladeInject] private WGStoryManager StoryManager;
    [SwitchBladeInject] private WorldGraph WorldGraph;

    /// <summary>
    /// When set, ExecuteTravel completes the current story before loading the cavern.
    /// </summary>
    public bool CompleteCurrentStory;


    // SwitchBladeBehaviour methods:--------------------------------------------------------

    void Awake()
    {
        Procedure = gameObject.AddComponent<BeginCavernProcedure>();
    }

    protected override void Initialized()
    {
        base.Initialized();
        this.InjectFields();
    }


    public void ExecuteTravel()
    {
        Initialize();
        if (CompleteCurrentStory)
        {
            WorldGraph.RequestLockStorySnapshot();
            // If no completable story is returned, nothing is completed, but travel still
            // proceeds.
            using (var story = StoryManager.GetCompletableStory(Story.StoryId))
            {
                if (story != null)
                {
                    story.CompleteStory();
                }
            }
        }

        // The cavern loads whether or not CompleteCurrentStory is set.
        Procedure.LoadCavern(Locale);
    }
}
