/*
 * On dispatch, takes a force-lock lens from the target's kinematics module and a movement-disable
 * lens from its character tracker, whichever resolve. Each lens is finished when the dispatch
 * promise settles, if one is given.
 */
using UnityEngine;
using DALRARA.SwitchBlade;using DALRARA.SwitchBlade.Util.Lenses;
using System.Collections.Generic;using DALRARA.SwitchBlade.Util.Promise;

public class OnActionImmobilizeTarget : SwitchBladeInitializableBehaviour,IActionResponder {

	List<ILens> Locks = new List<ILens>();
	
	/// <summary>
	/// Ends every lens taken so far so the target is not left locked after this component is
	/// disabled.
	/// </summary>
	void OnDisable() {
		foreach(ILens cond in Locks) {
			cond.Finish();
		}
		Locks.Clear();
	}
	public void DispatchEvent(ISwitchBladeWrapper provider = null) {
		//We get both the physics rig and the player character (if possible).
		var phyrig = provider.Resolve<PhysicsRig>(optional:true);
		var player = provider.Resolve<ICharacterTracker>(optional:true);
		var completion = provider.Resolve<IPromise>(optional:true);
		if(phyrig != null) {
			var thisLens = phyrig.KinematicsModule.RequestLockForcesLens();
			if(completion != null)
				completion.Always(thisLens.Finish);
			Locks.Add(thisLens);
		}

		if(player != null) {
			var thisLens = player.RequestDisableMovementLens();
			if(completion != null)
				completion.Always(thisLens.Finish);
			Locks.Add(thisLens);
		}

	}
}
