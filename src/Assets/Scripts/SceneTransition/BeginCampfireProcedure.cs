/*
 * Loads the Camp scene: it ensures injection, takes a story snapshot and appends to scene history
 * when those optional services are bound, then stores pending campfire data and loads the scene.
 */
using DALRARA.SwitchBlade;

public class BeginCampfireProcedure : SwitchBladeInitializableBehaviour {
    public const string CAMP_SCENE = "Camp";

    [SwitchBladeInject]
    PendingCampfire PendingCampfire;
    [SwitchBladeInject]
    SlugThreeSceneManager SceneManager;
    [SwitchBladeInjectOptional]
    IWorldGraphSnapshotCondition SnapshotCondition;
    [SwitchBladeInjectOptional]
    ISceneHistoryAppender HistoryAppender;

    protected override void Initialized() {
        this.InjectFields();
    }

    public void LoadCampfire() {
        Initialize();

        if (SnapshotCondition != null) {
            SnapshotCondition.TryTakeStorySnapshot();
        }

        if(HistoryAppender != null) {
            HistoryAppender.TryAppendHistory();
        }

        // Stored before LoadLevel so the pending data is set by the time the scene change starts.
        PendingCampfire.SetPendingSceneData(new PendingCampfireInfo(false));

        SceneManager.LoadLevel(CAMP_SCENE);
    }
}
