/*
 * Tutorial step that activates enemy tracking colliders and finishes after enough EnemyRemoved
 * events arrive while it is the current mission, then deactivates those colliders.
 */
using UnityEngine;
using System.Collections.Generic;

public class RemoveEnemyTutorialMission : TutorialMission {

	[Header("Custom")]
	public List <Collider> enemyTrackColliders = new List<Collider>();

	private int enemyNum;

	protected override void Initialized() {
		base.Initialized();
		enemyNum = enemyTrackColliders.Count;
		
		if (isActiveAndEnabled){
			InitializedThenEnabled();
		}
	}

	protected override void InitializedThenEnabled() {
		base.InitializedThenEnabled();

	}

	public override void StartMission () {
		foreach (Collider col in enemyTrackColliders) {
			col.gameObject.SetActive (true);
		}
		base.StartMission();
	}
	
	public override void UpdateMission () {
		base.UpdateMission();
	}
	
	public override void FinishMission () {
		if (TutorialManager.Instance.CurrentMission == this) {
			// Counts down from the collider count set at initialization; with three colliders the
			// third event finishes, and events arriving while another mission is current are not
			// counted.
			enemyNum = enemyNum - 1;
			if (enemyNum <= 0) {
				foreach (Collider col in enemyTrackColliders) {
					col.gameObject.SetActive (false);
				}
				base.FinishMission();
			}
		}
	}

	void OnEnable () {
		TutorialMissionTracker.EnemyRemoved += FinishMission;
	}
	
	void OnDisable () { 
		TutorialMissionTracker.EnemyRemoved -= FinishMission;
	}
}
