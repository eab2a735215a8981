using UnityEngine;

public class TutorialPointingAnim : MonoBehaviour {
	public float moveByX;
	public float moveByY;
	public float moveByZ;
	public float time;

	// Use this for initialization
	void Start () {	
	}

	void OnEnable () {
		// Restarted on every enable; the matching Stop in OnDisable prevents stacked tweens.
		iTween.MoveBy(gameObject, iTween.Hash("time", time, "x", moveByX, "y", moveByY, "z", moveByZ, "looptype", iTween.LoopType.pingPong));
	}

	void OnDisable () {
		iTween.Stop(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
