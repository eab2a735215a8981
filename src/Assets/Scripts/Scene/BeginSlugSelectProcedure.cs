/*
 * Opens the slug selection scene, first letting the optional snapshot and history hooks run so a
 * way back to the current scene can be recorded.
 */
using DALRARA.SwitchBlade;

public class BeginSlugSelectProcedure : SwitchBladeInitializableBehaviour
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

	public void LoadSlugSelect()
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

		// Loaded by scene name rather than by a database path.
		SceneManager.LoadLevel("SlugSelection");
	}
}
