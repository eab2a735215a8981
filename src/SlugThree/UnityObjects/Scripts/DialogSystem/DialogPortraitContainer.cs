/*
 * Marks the portrait slot of a dialog entry and exposes the transform where DialogEntry.Factory
 * places the speaking character.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class DialogPortraitContainer : SwitchBladeInitializableBehaviour
{
	public Transform CharacterMountPoint;

	protected override void Initialized()
	{
		base.Initialized();
		if (base.isActiveAndEnabled)
		{
			this.InitializedThenEnabled();
		}
	}

	protected override void InitializedThenEnabled()
	{
		base.InitializedThenEnabled();
	}
}
