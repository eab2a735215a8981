/// <summary>
/// Bound in the camp container as the history appender: it adds itself to the scene manager's
/// history, and its Proceed sets the same pending campfire data as BeginCampfireProcedure and loads
/// the Camp scene.
/// </summary>
public class CampfireHistoryAppenderAndTransition : ISceneHistoryAppender, ISceneTransitionProcedure {
    private SlugThreeSceneManager Manager;
    private PendingCampfire PendingCampfire;

    public CampfireHistoryAppenderAndTransition(SlugThreeSceneManager manager, PendingCampfire pendingCampfire) {
        this.Manager = manager;
        this.PendingCampfire = pendingCampfire;
    }

    void ISceneTransitionProcedure.Proceed() {
        PendingCampfire.SetPendingSceneData(new PendingCampfireInfo(false));
        Manager.LoadLevel(BeginCampfireProcedure.CAMP_SCENE);
    }

    public void TryAppendHistory() {
        Manager.AddToHistory(this);
    }
}
