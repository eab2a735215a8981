/*
 * Spawns copies of a prefab from a point offset from this object. Spawning repeats on a timer, and
 * the object destroys itself once copiesToEmit spawns have happened. Each copy is oriented along
 * this object's forward axis and gains a SlugEffectTracker if the emitter has one. If the copy
 * resolves an IKnockbackTarget, it gets a randomized upward-and-outward velocity change.
 */
using UnityEngine;

using DALRARA.SwitchBlade;
using System;
using DALRARA.SwitchBlade.Util;

public class ObjectEmitter : MonoBehaviour 
{
	public GameObject prefabToEmit = null;
	public Vector3 localOffset = Vector3.zero;
	public int copiesToEmit = 0;
	public float maxEmitX = 1.0f;
	public float minEmitX = -1.0f;
	public float maxEmitZ = 1.0f;
	public float minEmitZ = -1.0f;
	public float yEmitForce;
	public float maxHorizontalEmitForce;
	public float invocationPeriod = 0.2f;
	private int invocationCounter = 0;
	public float startLag = 0.0f;
	private Vector3 oldPos; 

	[SwitchBladeInject]
	SimplePrefabFactory simplePrefab;
	
	void Start () 
	{
		this.InjectFields();
		if (prefabToEmit != null)
		{
			// Nothing is scheduled without a prefab; the first spawn is after startLag seconds and
			// then every invocationPeriod.
			InvokeRepeating("SpawnObject",startLag,invocationPeriod);
		}
	}
		
	void Update ()
	{
		// Checked every frame, so with no prefab or copiesToEmit 0 the counter already satisfies
		// this on the first Update.
		if(invocationCounter >= copiesToEmit)
		{
			gameObject.GameplayDestroy();
		}
		oldPos = transform.position;
	} 
		
	void SpawnObject()
	{
		var emitted = simplePrefab.InstantiateGameObject (prefabToEmit, transform.TransformPoint(localOffset), Quaternion.identity);
		

		// Only the presence of the component carries over; a new default SlugEffectTracker is
		// added to the copy.
		SlugEffectTracker slugEffectTracker = GetComponent<SlugEffectTracker>();	
		if(slugEffectTracker != null)
		{
			emitted.AddComponent<SlugEffectTracker>();
		}

		
		emitted.transform.forward = transform.forward;
		IKnockbackTarget targ = emitted.transform.InjectResolveType<IKnockbackTarget>(true, null);
		if (targ != null)
		{
			
			// Random.Range for floats includes both ends; a zero vector stays zero when
			// normalized, giving no horizontal push.
			Vector2 AxZ =new Vector2(UnityEngine.Random.Range(minEmitX,maxEmitX),UnityEngine.Random.Range(minEmitZ,maxEmitZ));
			float magnitude = UnityEngine.Random.Range(0f,maxHorizontalEmitForce); 
			AxZ = AxZ.normalized * magnitude;

					
			Vector3 forceVector = new Vector3(AxZ.x, yEmitForce, AxZ.y);
			// Example: direction (0.5,-0.5) normalizes to about (0.707,-0.707); magnitude 2 gives
			// (1.414,-1.414); yEmitForce 3 makes a length of about 3.606. Renormalizing after
			// transforming to world space keeps that length regardless of the copy's scale.
			Vector3 correctedForce = emitted.transform.localToWorldMatrix.MultiplyVector(forceVector).normalized * forceVector.magnitude;

			targ.ApplyRawVelocityChange(correctedForce);
		}

		// Counts every spawn, with or without a knockback target, so the self-destroy check counts
		// spawns only.
		invocationCounter++;
	}
}
