/*
 * Starts a combat encounter. It records the encounter as pending, optionally with a story element
 * to complete on victory, runs the optional snapshot and history hooks, then loads the encounter's
 * combat scene.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.SceneInfo;
using UnityEngine;

public class BeginCombatProcedure : SwitchBladeInitializableBehaviour
{
	[SwitchBladeInject]
	private SlugThreeSceneManager SceneManager;

	[SwitchBladeInject]
	private PendingCombatEncounter Encounter;

	[SwitchBladeInjectOptional]
	private IWorldGraphSnapshotCondition SnapshotCondition;

	[SwitchBladeInjectOptional]
	private ISceneHistoryAppender HistoryAppender;

	/// <summary>
	/// Set on the first LoadCombat call and never cleared, so later calls on this instance do
	/// nothing.
	/// </summary>
	bool ReadyBattle = false;

	protected override void Initialized()
	{
		this.InjectFields();
	}

	public void LoadCombat(CombatEncounterInfo CombatInfo, StoryElementInfo storyElementToCompleteOnSuccess = null)
	{
		Initialize();
		if (!ReadyBattle)
		{
			ReadyBattle = true;

			if (storyElementToCompleteOnSuccess != null)
			{
				Encounter.SetPendingEncounterWithPendingStoryElement(CombatInfo, storyElementToCompleteOnSuccess);
			}
			else
			{
				Encounter.SetPendingEncounter(CombatInfo);
			}

			if (SnapshotCondition != null)
			{
				SnapshotCondition.TryTakeStorySnapshot();
			}
			if (HistoryAppender != null)
			{
				HistoryAppender.TryAppendHistory();
			}

			SceneManager.LoadLevel(CombatInfo.CombatScene.RuntimePath);
		}
	}
}
