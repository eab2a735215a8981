/*
 * Holds one combat encounter waiting to be played, optionally paired with a story element to
 * complete if it is won. Setting either form clears the previous pair first, peeking leaves it in
 * place, and consuming returns the encounter and clears both. CombatEncounterInfo is the immutable
 * description of an encounter: teams, combat scene, and optional loot box, difficulty tier and
 * soundtrack override.
 */
using DALRARA.SwitchBlade.Util.SceneInfo;

public class PendingCombatEncounter
{
	private WGStoryManager StoryManager;
	public PendingCombatEncounter(WGStoryManager storyManager)
	{
		StoryManager = storyManager;
	}

	private CombatEncounterInfo PendingEncounter;
	private StoryElementInfo StoryElementInfo;

	public void SetPendingEncounter(CombatEncounterInfo i)
	{
		ClearPendingInformation();
		PendingEncounter = i;
	}

	public void SetPendingEncounterWithPendingStoryElement(CombatEncounterInfo i, StoryElementInfo storyElementToCompleteOnSuccess)
	{
		ClearPendingInformation();
		PendingEncounter = i;
		StoryElementInfo = storyElementToCompleteOnSuccess;
	}

	public CombatEncounterInfo PeekPendingEncounter()
	{
		return PendingEncounter;
	}

	/// <summary>
	/// Discards the pending encounter without returning it.
	/// </summary>
	public bool TryConsumePendingEncounter()
	{
		CombatEncounterInfo info;
		return TryConsumePendingEncounter(out info);
	}

	public bool TryConsumePendingEncounter(out CombatEncounterInfo i)
	{
		i = null;
		if (PendingEncounter != null)
		{
			i = PendingEncounter;
			// Also drops the story element, so a ReportPendingCombatEncounterWon call after
			// consuming completes nothing.
			ClearPendingInformation();
			return true; // consume success!
		}
		return false; // consume error.
	}

	public void ReportPendingCombatEncounterWon()
	{
		if (StoryElementInfo != null)
		{
			// The completable is disposed after use, and a null result means nothing is completed.
			using(IWGStoryElementCompletable completable = StoryManager.GetCompletableStoryElement(StoryElementInfo.StoryId, StoryElementInfo.StoryElementId))
			{
				if (completable != null)
				{
					completable.CompleteStoryElement();
				}
			}
		}
	}

	private void ClearPendingInformation()
	{
		PendingEncounter = null;
		this.StoryElementInfo = null;
	}
}

public class CombatEncounterInfo
{
	public readonly string EncounterId;
	public readonly FriendlyTeam FriendlyTeam;
	public readonly EnemyTeam EnemyTeam;
	public readonly ISceneInfo CombatScene;
	public readonly LootBox LootBox;
	public readonly DifficultyTier Tier;
	public readonly SlugThreeSoundtrack SoundtrackOverride;

	public CombatEncounterInfo(string id, FriendlyTeam f, EnemyTeam t, ISceneInfo combatScene, LootBox lootBox = null, DifficultyTier tier = null, SlugThreeSoundtrack soundtrackOverride = null)
	{
		EncounterId = id;
		FriendlyTeam = f;
		EnemyTeam = t;
		CombatScene = combatScene;
		LootBox = lootBox;
		Tier = tier;
		SoundtrackOverride = soundtrackOverride;
	}
}
