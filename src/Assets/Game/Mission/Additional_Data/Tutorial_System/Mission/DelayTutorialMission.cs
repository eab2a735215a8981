/*
 * Tutorial step that finishes itself once a countdown, reset on each start, runs out.
 */
using UnityEngine;

public class DelayTutorialMission : TutorialMission {
	
	[Header("Custom")]
	public float countDownTimeInSec = 2.0f;
	
	float countDownTimer;
	
	public override void StartMission ()
	{
		base.StartMission();
		countDownTimer = countDownTimeInSec;
	}
	
	public override void UpdateMission ()
	{
		base.UpdateMission();
		// Finishes on the first update after the timer reaches zero; a countdown of 0 finishes on
		// the first update.
		if (countDownTimer > 0) {
			countDownTimer -= Time.deltaTime;
		} else {
			FinishMission();
		}
	}
	
	public override void FinishMission ()
	{
		// Want to activate only once at a time
		if (TutorialManager.Instance.CurrentMission == this) {
			base.FinishMission();
		}
	}
}
