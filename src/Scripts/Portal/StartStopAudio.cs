using UnityEngine;
using DALRARA.SwitchBlade;

public class StartStopAudio : MonoBehaviour
{

	AudioSource auds;

	// Use this for initialization
	void Start()
	{
		auds = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	/// <summary>
	/// Flips the AudioSource component on or off; Start must have run first.
	/// </summary>
	public void ToggleAudio()
	{
		auds.enabled = !auds.enabled;
	}
}
