/*
 * Catches PhysicsRigs entering a zone and launches each one once its horizontal speed reaches
 * minSpeed. Entries reported by the injected contact sensor are tracked while their contact
 * promise is unsettled. FixedUpdate cancels the rig's velocity, applies an upward and horizontal
 * push, and spends one use. When uses run out, the object destroys itself. OnDisable unsubscribes
 * and clears the tracked contacts.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenject;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.Promise;
using DALRARA.SwitchBlade.Control;
using DALRARA.SwitchBlade.Util.Timers;
using UnityEngine.UI;
using DALRARA.Timers;
using System;

public class SlingZone : SwitchBladeInitializableBehaviour
{
	[SwitchBladeInject]
	PhysicsRigContactSensor ContactSensor;
	
	public float minSpeed = 1f;
	public float brakeForceMultiplier = 2f;
	public float exitForceMultiplier = -4f;
	public float upForceMultiplier = 12f;
	public int destroyAfterNUses = 1;
	
	/// <summary>
	/// Each entry lives until its contact promise settles; IsFinished stops a rig from being
	/// launched twice in one visit.
	/// </summary>
	List<SlingZoneContact> CurrentContacts = new List<SlingZoneContact>();
	private class SlingZoneContact
	{
		public PhysicsRig Rig;
		public bool IsFinished;
	}
	
	protected override void Initialized ()
	{
		this.InjectFields();
		if (isActiveAndEnabled)
		{
			InitializedThenEnabled();
		}
	}
	
	protected override void InitializedThenEnabled ()
	{
		ContactSensor.OnPlayerEnteredZone += ContactSensor_OnPlayerEnteredZone;
	}
	
	void OnDisable ()
	{
		if (ContactSensor != null)
		{
			ContactSensor.OnPlayerEnteredZone -= ContactSensor_OnPlayerEnteredZone;
		}
		PurgeContacts();
	}
	
	void ContactSensor_OnPlayerEnteredZone (DALRARA.SwitchBlade.Util.PhysicsZoneHandlerEventInfo<PhysicsRig> info)
	{
		var rig = info.Object;
		
		// With no uses left, new entries are not tracked and cannot be launched.
		if(destroyAfterNUses > 0)
		{
			var contact = new SlingZoneContact();
			contact.Rig = rig;
			CurrentContacts.Add(contact);
			
			// Always runs on either outcome of the contact promise, so the entry leaves the list
			// however the contact ends.
			info.ContactPromise.Always(()=> {
				CurrentContacts.Remove(contact);
			});
		}
	}
	
	void FixedUpdate ()
	{
		foreach (var c in CurrentContacts)
		{
			if (c.IsFinished)
			{
				continue;
			}
			var km = c.Rig.KinematicsModule;

			var raw = km.RawVelocity;
			raw.y = 0f;
			// Squared lengths are compared to avoid a square root: minSpeed 1 gives 1, so
			// horizontal velocity (0.6,0,0.6) with 0.72 is skipped.
			float sqrMin = Mathf.Pow(minSpeed,2f);
			if (raw.sqrMagnitude >= sqrMin)
			{	
				// Example: horizontal velocity (3,0,4), after cancelling velocity, gives a change
				// of up*12 minus (0.6,0,0.8)*-4 = (2.4,12,3.2); the negative default pushes along
				// the direction of travel.
				km.ApplyRawVelocityChange(km.RawVelocity*-1f);
                km.ApplyAdjustedVelocityChange(Vector3.up*upForceMultiplier-raw.normalized*exitForceMultiplier);
				c.IsFinished = true;
				destroyAfterNUses--;
			}
		}

		// Each launch in the loop spends a use, so several rigs launching in one step each count
		// before this check.
		if(destroyAfterNUses <= 0)
			gameObject.GameplayDestroy();
	}
	
	void PurgeContacts ()
	{
		CurrentContacts.Clear();
	}
}
