/*
 * Action responder that destroys the assigned GameObject through GameplayDestroy on every
 * dispatch; the provider argument is ignored.
 */
using System;
using DALRARA.SwitchBlade;
using UnityEngine;

public class DestroyGameObjectOnAction : MonoBehaviour, IActionResponder
{
	public GameObject Object;
	
	public void DispatchEvent(ISwitchBladeWrapper provider = null)
	{
		this.Object.GameplayDestroy();
	}
}
