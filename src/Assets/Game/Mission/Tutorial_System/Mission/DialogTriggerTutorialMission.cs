/*
 * Tutorial step that shows a shade and activates a dialog tracker on start, then finishes on the
 * tracker's DialogFinished event, hiding the shade, but only while it is the current mission.
 */
using UnityEngine;

public class DialogTriggerTutorialMission : TutorialMission {
	
	[Header("Custom")]
	public TutorialDialogTracker dialogTracker;
	public GameObject shade;
	
	public override void StartMission ()
	{
		base.StartMission();
		shade.SetActive(true);
		dialogTracker.Activate();
	}
	
	public override void UpdateMission ()
	{
		base.UpdateMission();
	}
	
	public override void FinishMission ()
	{
		// Want to activate only once at a time
		if (TutorialManager.Instance.CurrentMission == this) {
			shade.SetActive(false);
			base.FinishMission();
		}
	}
	
	void OnEnable () { 
		TutorialMissionTracker.DialogFinished += FinishMission;
	}
	
	void OnDisable () { 
		TutorialMissionTracker.DialogFinished -= FinishMission;
	}
}
