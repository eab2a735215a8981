/*
 * Opens the Store scene by name after running the optional story-snapshot and history hooks, so a
 * back step can be recorded first.
 */
using DALRARA.SwitchBlade;

public class BeginStoreProcedure : SwitchBladeInitializableBehaviour
{
	[SwitchBladeInject]
	private SlugThreeSceneManager SceneManager;

	[SwitchBladeInjectOptional]
	private IWorldGraphSnapshotCondition SnapshotCondition;

	[SwitchBladeInjectOptional]
	private ISceneHistoryAppender HistoryAppender;

	protected override void Initialized()
	{
		this.InjectFields();
	}

	public void LoadStore()
	{
		Initialize();
		if (SnapshotCondition != null)
		{
			SnapshotCondition.TryTakeStorySnapshot();
		}
		if (HistoryAppender != null)
		{
			HistoryAppender.TryAppendHistory();
		}

		SceneManager.LoadLevel("Store");
	}
}
