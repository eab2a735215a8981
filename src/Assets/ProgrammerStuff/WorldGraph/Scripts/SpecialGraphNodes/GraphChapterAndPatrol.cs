/*
 * Drives a world-graph node that offers a chapter and an optional patrol, each a PlayerLocale
 * handed to a BeginCavernProcedure when LoadChapter or LoadPatrol is called. Every frame
 * UpdateState reads the story state and completion count of each locale's story, rewrites the two
 * button descriptions with localized text and toggles four GameObject lists. The chapter counts as
 * complete once its story has at least one recorded completion, whatever its current state. The
 * patrol objects only show when that holds and a patrol is set. Chapter and Patrol are expected to
 * be filled before initialization, as WGChapterAndPatrol does before calling InitializeChildren.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.LocalizationTools;
using UnityEngine;


// A wrapper around BeginCavernProcedure, with additional information about where the player
// will be transported to plus scene data for when they arrive.
public class GraphChapterAndPatrol : SwitchBladeInitializableBehaviour, IWaypointProvider
{
    // Cavern starting data.
    public PlayerLocale? Chapter;
    /// <summary>
    /// Optional; when null the patrol description reads "~null" and the patrol objects stay hidden.
    /// </summary>
    public PlayerLocale? Patrol;

    // GameObject management.
    public List<GameObject> ActiveWhenChapter;
    public List<GameObject> ActiveWhenPatrol;
    public List<GameObject> ActiveWhenChaperIncomplete;
    public List<GameObject> ActiveWhenChapterComplete;

    // Descriptions.
    public IDescriptionSource ChapterDescription { get { return ChapterDesc; } }
    public IDescriptionSource PatrolDescription { get { return PatrolDesc; } }
    /// <summary>
    /// These start as placeholder text that UpdateState overwrites on its first run with a
    /// localized label, or with "~null" when the locale is unset.
    /// </summary>
    private ValueDescription<string> ChapterDesc = new ValueDescription<string>("~chapter");
    private ValueDescription<string> PatrolDesc = new ValueDescription<string>("~patrol");

    [SwitchBladeInject] private IWGReadableStoryProvider StoryProvider;
    [SwitchBladeInject] public LocalizationService LocalizationService;

    private BeginCavernProcedure Procedure;


    // SwitchBladeBehaviour methods:------------------------------------------------------------

    void Awake()
    {
        // Created in Awake so the procedure exists before any load call, which only forwards a
        // locale to it.
        Procedure = gameObject.AddComponent<BeginCavernProcedure>();
    }

    protected override void Initialized()
    {
        base.Initialized();
        this.InjectFields();
        // Applies state straight after injection so the objects are right before the first Update.
        UpdateState();
    }

    void Update()
    {
        UpdateState();
    }

    void UpdateState()
    {
        // Setup information.
        bool graphChapterLockedIn = false;
        bool graphChapterComplete = false;
        if (Chapter != null)
        {
            var value = Chapter.Value;

            var storyState = StoryProvider.Observer.GetStoryState(value.StoryId);
            switch (storyState)
            {
                case WGStoryState.Completed:
                    ChapterDesc.Update(LocalizationService.GetLocalizedString("button_replayChapter", "ui"));
                    break;
                case WGStoryState.InProgress:
                    ChapterDesc.Update(LocalizationService.GetLocalizedString("button_resumeChapter", "ui"));
                    break;
                case WGStoryState.NotStarted:
                    ChapterDesc.Update(LocalizationService.GetLocalizedString("button_startChapter", "ui"));
                    break;
            }

            // Completion uses the lifetime count, not the current state: a replayed chapter that
            // is InProgress with one earlier completion still counts as complete.
            int storyCompletions = StoryProvider.Observer.GetTotalStoryCompletions(value.StoryId);
            if (storyCompletions > 0)
            {
                graphChapterComplete = true;
            }

            graphChapterLockedIn = true;
        }
        else
        {
            ChapterDesc.Update("~null");
        }


        // Enable chapter specific things.
        foreach (var o in ActiveWhenChapter)
        {
            // The Unity object check skips destroyed or unassigned entries, and SetActive is only
            // called when the state actually differs.
            if (o && (o.activeSelf != graphChapterLockedIn))
            {
                o.SetActive(graphChapterLockedIn);
            }
        }
        
        // Setup information.
        if (Patrol != null)
        {
            var value = Patrol.Value;

            var storyState = StoryProvider.Observer.GetStoryState(value.StoryId);
            switch (storyState)
            {
                case WGStoryState.Completed:
                    // Completed and NotStarted both show the start-patrol label, so only a patrol
                    // in progress reads as resume.
                    PatrolDesc.Update(LocalizationService.GetLocalizedString("button_startPatrol", "ui"));
                    break;
                case WGStoryState.InProgress:
                    PatrolDesc.Update(LocalizationService.GetLocalizedString("button_resumePatrol", "ui"));
                    break;
                case WGStoryState.NotStarted:
                    PatrolDesc.Update(LocalizationService.GetLocalizedString("button_startPatrol", "ui"));
                    break;
            }
        }
        else
        {
            PatrolDesc.Update("~null");
        }


        // Enable patrol specific things.
        bool enablePatrol = graphChapterComplete && Patrol.HasValue;
        // Example: a chapter completed once with Patrol set gives true; with no chapter,
        // graphChapterComplete stays false and the patrol objects are hidden even if Patrol is
        // set.
        foreach (var o in ActiveWhenPatrol)
        {
            if (o && (o.activeSelf != enablePatrol))
            {
                o.SetActive(enablePatrol);
            }
        }

        // Enable things when the chapter is incomplete.
        foreach (var o in ActiveWhenChaperIncomplete)
        {
            // Inverse test: an object is switched when its active flag equals the completion flag,
            // leaving it active only while the chapter is incomplete.
            if (o && (o.activeSelf == graphChapterComplete))
            {
                o.SetActive(!graphChapterComplete);
            }
        }

        // Enable things when the chapter is complete.
        foreach (var o in ActiveWhenChapterComplete)
        {
            if (o && (o.activeSelf != graphChapterComplete))
            {
                o.SetActive(graphChapterComplete);
            }
        }
    }


    /// <summary>
    /// Does nothing when Chapter is unset; LoadPatrol mirrors this for Patrol.
    /// </summary>
    public void LoadChapter()
    {
        if (Chapter != null)
        {
            Procedure.LoadCavern(Chapter.Value);
        }
    }

    public void LoadPatrol()
    {
        if (Patrol != null)
        {
            Procedure.LoadCavern(Patrol.Value);
        }
    }


    /// <summary>
    /// Filled by the populator that spawns this node, from the scene waypoint it was placed on.
    /// </summary>
    public string WaypointId { get; set; }
}
