/*
 * On initialization, asks the injected factory to create a player renderer for this transform,
 * ignoring the returned object.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class SpawnCharacterAnimationRig : SwitchBladeInitializableBehaviour {
	[SwitchBladeInject] ISwitchBladeObjectFactory<Transform, PlayerRenderer> Factory;
	protected override void Initialized() {
		this.InjectFields ();
		Factory.Create (transform);
	}
}
