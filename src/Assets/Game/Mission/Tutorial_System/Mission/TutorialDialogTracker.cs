using UnityEngine;

public class TutorialDialogTracker : MonoBehaviour {

	public void Activate () {
		gameObject.SetActive(true);
	}
}
