/*
 * Reloads the current combat once per instance. It uses the pending encounter's combat scene if
 * one is still set, and otherwise the currently loaded level by name.
 */
using DALRARA.SwitchBlade;

public class BeginRestartCombatProcedure : SwitchBladeInitializableBehaviour
{
	[SwitchBladeInject]
	private PendingCombatEncounter CombatEncounter;

	[SwitchBladeInject]
	private SlugThreeSceneManager SceneManager;

	bool ReadyBattle = false;

	protected override void Initialized()
	{
		this.InjectFields();
	}

	public void RestartCombat()
	{
		Initialize();
		if (!ReadyBattle)
		{
			ReadyBattle = true;

			CombatEncounterInfo encounterInfo = CombatEncounter.PeekPendingEncounter();
			if (encounterInfo != null)
			{
				SceneManager.LoadLevel(encounterInfo.CombatScene.RuntimePath);
			}
			else
			{
				// Fallback for when no encounter is pending, for example after it was consumed.
				SceneManager.LoadLevel(UnityEngine.Application.loadedLevelName);
			}
		}
	}
}
