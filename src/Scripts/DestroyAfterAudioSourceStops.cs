/*
 * Destroys its own GameObject on the first frame the assigned AudioSource is not playing.
 */
using UnityEngine;

public class DestroyAfterAudioSourceStops : MonoBehaviour
{
	public AudioSource Source;

	void Update()
	{
		if (Source && !Source.isPlaying)
		{
			Destroy(gameObject);
		}
	}
}
