/*
 * After each frame's updates, shows the assigned object only while the injected targetable-players
 * set accepts this object's shot target.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class ActivateWhenCharacterIsValidTarget : SwitchBladeBehaviour {
	[SwitchBladeInject] IShotTarget Target;
	[SwitchBladeInject] ITargetablePlayers ValidTargets;

	[SerializeField] public GameObject ActiveWhenExpanded;
	void Start () {
		this.InjectFields ();
	}

	void LateUpdate () {
		if(ActiveWhenExpanded != null) {
			var valid = ValidTargets.IsValidTarget (Target);
			// SetActive is called only when the state actually changes.
			if (ActiveWhenExpanded.activeSelf != valid) {
				ActiveWhenExpanded.SetActive (valid);
			}
		}
	}
}
