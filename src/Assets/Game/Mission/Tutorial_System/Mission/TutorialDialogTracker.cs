using UnityEngine;

public class TutorialDialogTracker : MonoBehaviour {

	public void Activate () {
		gameObject.SetActive(true);
		// The tutorial's dialog is its own conversation; its end finishes the mission's step.
		GetComponent<DialogActivator>().Activate().Done(TutorialMissionTracker.Instance.FinishDialog);
	}
}
