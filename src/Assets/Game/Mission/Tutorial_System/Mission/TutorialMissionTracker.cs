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

	// A mission's button wires its click here, naming itself.
	public void FinishButton (GameObject buttonObj) {
		if (ButtonFinished != null) {
			ButtonFinished(buttonObj);
		}
	}

	// A destination area's contact with a slinger is wired here (its ListenForCollisionWithPlayerTutorial's OnActionDispatchEvent).
	public void FinishCollision () {
		if (CollisionFinished != null) {
			CollisionFinished();
		}
	}

	public void FinishDialog () {
		if (DialogFinished != null) {
			DialogFinished();
		}
	}

	public void FinishSkillButtonDisabled (GameObject fingerUIObj) {
		if (fingerUIObj) {
			fingerUIObj.SetActive(true);
		}
	}
}
