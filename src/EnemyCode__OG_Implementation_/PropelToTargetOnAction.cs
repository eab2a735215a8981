/*
 * On dispatch, picks the valid contact nearest this transform and applies PropulsionForce toward
 * it through the kinematics module of the optional injected Rigidbody. Initialization adds that
 * module when absent and initializes it; without a Body no force is ever applied.
 */
using DALRARA.SwitchBlade;
using System.Collections.Generic;
using UnityEngine;

public class PropelToTargetOnAction : SwitchBladeInitializableBehaviour,IActionResponder {

	[SwitchBladeInject] IValidContactList<PhysicsRig> Designator;
	KinematicsModule Module;
	[SwitchBladeInjectOptional] Rigidbody Body;
	List<PhysicsRig> ValidTargetsCache = new List<PhysicsRig>();

	public float PropulsionForce;

	protected override void Initialized() {
		this.InjectFields();
		if(Body != null) {
			Module = Body.GetComponent<KinematicsModule>();
			if(Module == null) {
				Module = Body.gameObject.AddComponent<KinematicsModule>();
			}
			Module.Initialize();
		}
	}
	public void DispatchEvent(ISwitchBladeWrapper provider = null) {
		Designator.ListValidContacts(ValidTargetsCache);
		
		PhysicsRig target = null;
		float closest = float.MaxValue;
		foreach(var tg in ValidTargetsCache) {
			float DistanceToTarget = Vector3.Distance(tg.transform.position, transform.position);
			// With contacts at 4 and 2 units, the one at 2 wins; equal distances keep the earlier
			// contact.
			if(target == null || closest > DistanceToTarget) {
				target = tg;
				closest = DistanceToTarget;
			}
		}

		if(target != null && Module != null) {
			Module.ApplyAdjustedForce((target.transform.position - transform.position).normalized * PropulsionForce);
		}
	}
}
