using MEC;
using UnityEngine;


/// <summary>
/// Has no behaviour of its own; its presence on an object is all it provides.
/// </summary>
public class TargetableTerrain : MonoBehaviour {

    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
