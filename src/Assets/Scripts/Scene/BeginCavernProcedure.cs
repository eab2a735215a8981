/*
 * Sends the player to a cavern scene. Before loading, optional hooks may snapshot the story, push
 * a way back onto the scene history and cancel any pending combat. The chosen locale is then
 * recorded as pending, and the runtime path for its scene ID is handed to the scene manager.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class BeginCavernProcedure : SwitchBladeInitializableBehaviour
{
	[SwitchBladeInject]
	private SlugThreeSceneManager SceneManager;

	[SwitchBladeInject]
	private PendingCombatEncounter PendingEncounter;

	[SwitchBladeInject]
	private PendingWorldGraph PendingWorldGraph;

	[SwitchBladeInject]
	private WorldGraphSceneDatabase SceneDatabase;

	[SwitchBladeInject]
	private PlayerInformationService PlayerInfoService;

	[SwitchBladeInjectOptional]
	private IWorldGraphSnapshotCondition SnapshotCondition;

	[SwitchBladeInjectOptional]
	private ISceneHistoryAppender HistoryAppender;

	[SwitchBladeInjectOptional]
	private IPendingCombatEncounterCanceller CombatCanceller;

	protected override void Initialized()
	{
		this.InjectFields();
	}

	public void LoadCavern()
	{
		Initialize();
		// The no-argument overload reloads the cavern at the player's stored locale.
		LoadCavern(PlayerInfoService.Locale);
	}

	public void LoadCavern(PlayerLocale newLocale)
	{
		Initialize();
		// Each hook is optional, and any that was not injected is skipped.
		if (SnapshotCondition != null)
		{
			SnapshotCondition.TryTakeStorySnapshot();
		}
		if (HistoryAppender != null)
		{
			HistoryAppender.TryAppendHistory();
		}
		if (CombatCanceller != null)
		{
			CombatCanceller.TryCancelCombatEncounter();
		}

		PendingWorldGraph.SetPendingLocale(newLocale);

		SceneManager.LoadLevel(SceneDatabase.SceneInfoForSceneId(newLocale.SceneId).RuntimePath);
	}
}
