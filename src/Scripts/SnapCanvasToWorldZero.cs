/*
 * Pins this object's world position to the origin every frame, after Update.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class SnapCanvasToWorldZero : SwitchBladeInitializableBehaviour
{
	private void LateUpdate()
	{
		transform.position = Vector3.zero;
	}
}
