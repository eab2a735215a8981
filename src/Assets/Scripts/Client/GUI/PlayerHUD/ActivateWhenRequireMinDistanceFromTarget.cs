/*
 * Each frame, shows and sizes the assigned object to match the minimum distance required from this
 * shot target. The object is hidden when no minimum applies.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class ActivateWhenRequireMinDistanceFromTarget : SwitchBladeInitializableBehaviour {
	[SwitchBladeInject] IMinDistanceFromTargetInfo TargetInfo;
	[SwitchBladeInject] IShotTarget Target;

	[SerializeField] public GameObject ActivateAndScale;
	protected override void Initialized () {
		this.InjectFields ();
	}

	void LateUpdate () {
		if(ActivateAndScale != null) {
			var distance = TargetInfo.MinDistanceFromTarget(Target);
			if(distance == null) {
				ActivateAndScale.SetActive (false);
				return;
			} else {
				ActivateAndScale.SetActive (true);
				// The distance is treated as a radius, so X and Z scale to twice it: a distance of
				// 1.5 gives 3. The Y scale is kept as it is.
				float diameter = distance.Value * 2.0f;
				ActivateAndScale.transform.localScale = new Vector3 (diameter, ActivateAndScale.transform.localScale.y, diameter);
			}
		}
	}
}
