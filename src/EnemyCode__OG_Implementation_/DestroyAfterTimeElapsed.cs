/*
 * Counts TimeLength down by frame time and gameplay-destroys the object once it reaches zero.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

public class DestroyAfterTimeElapsed : MonoBehaviour {

	public float TimeLength;
	void Update() {
		TimeLength -= Time.deltaTime;
		if(TimeLength <= 0f) {
			gameObject.GameplayDestroy();
		}
	}
}
