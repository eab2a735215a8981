/*
 * Each dispatch creates a friction lens from the target's factory, finished when the dispatch
 * promise settles or this object is gameplay-destroyed. Every fixed step writes FrictionMultiplier
 * into each live lens, so changes to it take effect immediately.
 */
using UnityEngine;
using DALRARA.SwitchBlade.Util.Lenses;
using DALRARA.SwitchBlade;
using System.Collections.Generic;

public class OnActionModifyFriction : MonoBehaviour,IActionResponder {
	public float FrictionMultiplier = 1.0f;

	List<FrictionLens> Lenses = new List<FrictionLens>();
	void OnGameplayDestroy() {
		foreach(var lens in Lenses) {
			lens.Finish();
		}
		Lenses.Clear();
	}
	public void DispatchEvent(ISwitchBladeWrapper col = null) {
		var Factory = col.Resolve<ILensFactory<FrictionLens>>(optional:true);
		if(Factory != null) {
			FrictionLens lens = Factory.CreateLens();
			Lenses.Add(lens);
			var promise = col.Resolve<DALRARA.SwitchBlade.Util.Promise.IPromise>(optional:true);
			if(promise != null) {
				promise.Always(lens.Finish);
			}
		}
	}
	void FixedUpdate() {
		// Walks backwards so RemoveAt does not shift unvisited entries.
		for(int i = Lenses.Count - 1; i >= 0;i--) {
			var lens = Lenses[i];
			if(lens.IsFinished) {
				Lenses.RemoveAt(i);
			}
			else {
				lens.SetData(FrictionMultiplier);
			}
		}
	}
}
public class FrictionLens : MutableLens<float> {
}
