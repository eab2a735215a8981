using System;
using UnityEngine;

public class TutorialMissionTracker : MonoBehaviour {
	public static TutorialMissionTracker Instance;

	public static Action<GameObject> ButtonFinished;
	public static Action CollisionFinished;
	public static Action DialogFinished;
	public static Action EnemyRemoved;

	void Awake () {
		Instance = this;
	}

	public void FinishSkillButtonDisabled (GameObject fingerUIObj) {
		if (fingerUIObj) {
			fingerUIObj.SetActive(true);
		}
	}
}
