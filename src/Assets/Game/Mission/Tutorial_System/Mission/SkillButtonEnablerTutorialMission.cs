/*
 * Tutorial step that, on start, replaces the battle UI's disabled skill card names with a copy of
 * its own list, notifies the tracker with the finger object, and finishes in the same call.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillButtonEnablerTutorialMission : TutorialMission {

	public GameObject fingerUIObj;
	[Header("Custom")]
	public List<string> disableSkillCardList = new List<string>();
	
	public override void StartMission ()
	{
		base.StartMission();
		// Clear empties the old list object before it is swapped for a copy, so any other holder
		// of that old list also sees it empty.
		TutorialBattleUI.Instance.disableSkillCards.Clear();
		TutorialBattleUI.Instance.disableSkillCards = new List<string>(disableSkillCardList);
		TutorialMissionTracker.Instance.FinishSkillButtonDisabled(fingerUIObj);
		FinishMission();
	}
	
	public override void UpdateMission ()
	{
		base.UpdateMission();
	}
	
	public override void FinishMission ()
	{
		base.FinishMission();
	}
}
