using UnityEngine;

public class TutorialPulseAnim : MonoBehaviour {
	public float scaleX;
	public float scaleY;
	public float scaleZ;
	public float time;

	// Use this for initialization
	void Start () {	
	}

	void OnEnable () {
		// ScaleBy multiplies the current scale, so resetting first stops an interrupted pulse from
		// drifting.
		transform.localScale = Vector3.one;
		iTween.ScaleBy(gameObject, iTween.Hash("time", time, "x", scaleX, "y", scaleY, "z", scaleZ, "looptype", iTween.LoopType.pingPong));
	}

	void OnDisable () {
		iTween.Stop(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
