/*
 * Forces the target object to StartEnabled on initialization and flips its active state on each
 * ToggleActive call; a null target is ignored.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class ToggleActiveness : SwitchBladeInitializableBehaviour
{
	public GameObject Object;
	public bool StartEnabled = true;

	protected override void Initialized()
	{
		if (Object != null && Object.activeSelf != StartEnabled)
		{
			Object.SetActive(StartEnabled);
		}
	}

	public void ToggleActive()
	{
		if (Object != null)
		{
			Object.SetActive(!Object.activeSelf);
		}
	}
}
