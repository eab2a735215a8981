/*
 * Destroys its GameObject once its particle system, or otherwise the first one found in its
 * children, is no longer alive. With no particle system, it never destroys. The lookup repeats
 * every frame.
 */
using UnityEngine;

public class DestroyAfterParticleFinishes : MonoBehaviour
{
	// Update is called once per frame
	void Update () {
		var particleSystem = gameObject.GetComponent<ParticleSystem>();
		if (particleSystem == null)
		{
			particleSystem = gameObject.GetComponentInChildren<ParticleSystem>();
		}
		if (particleSystem != null && particleSystem.IsAlive() == false)
		{
			Destroy(gameObject);
		}
	}
}
