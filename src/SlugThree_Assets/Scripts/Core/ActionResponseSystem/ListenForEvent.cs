/*
 * TriggerEvent is public, so it can be wired to a UnityEvent. It calls Initialize first so that
 * Responders has been injected, then dispatches to each responder without a provider.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ListenForEvent : SwitchBladeInitializableBehaviour {
	
	[SwitchBladeInject]
	private List<IActionResponder> Responders;

	protected override void Initialized()
	{
		this.InjectFields();
	}

	public void TriggerEvent()
	{
		Initialize();
		
		foreach (var responder in Responders)
		{
			responder.DispatchEvent();
		}
	}
}
