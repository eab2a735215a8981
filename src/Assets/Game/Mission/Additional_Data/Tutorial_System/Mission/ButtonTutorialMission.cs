/*
 * Tutorial step that shows a button and an arrow on start, and finishes when the tracker's
 * ButtonFinished event reports a button press while this is the current mission.
 */
using UnityEngine;

public class ButtonTutorialMission : TutorialMission {
	
	[Header("Custom")]
	public GameObject button;
	public GameObject arrowPointer;
	public bool disableButtonAfter;
	
	public override void StartMission () {
		base.StartMission();
		if (button) {
			button.SetActive(true);
		}
		if (arrowPointer) {
			arrowPointer.SetActive(true);
		}
	}
	
	public override void UpdateMission () {
		base.UpdateMission();
	}
	
	public override void FinishMission () {
		// Want to activate only once at a time
		if (TutorialManager.Instance.CurrentMission == this) {
			base.FinishMission();
		}
	}
	
	/// <summary>
	/// Every enabled button mission is subscribed, so the current-mission check makes only the
	/// active one react; the button is hidden afterwards only when disableButtonAfter is set.
	/// </summary>
	private void MissionComplete (GameObject buttonObj) {
		if (TutorialManager.Instance.CurrentMission != this) {
			return;
		}
		buttonObj.SetActive(!disableButtonAfter);
		// Hide arrow pointer
		if (arrowPointer) {
			arrowPointer.SetActive(false);
		}
		FinishMission();
	}
	
	void OnEnable () { 
		TutorialMissionTracker.ButtonFinished += MissionComplete;
	}
	
	void OnDisable () { 
		TutorialMissionTracker.ButtonFinished -= MissionComplete;
	}
}
