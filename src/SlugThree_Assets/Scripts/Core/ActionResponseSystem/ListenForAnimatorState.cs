/*
 * Checks an animator state in each LateUpdate and notifies every injected IActionResponder once
 * the state is active and its normalized time has reached MinimumTimeInState. Dispatched latches
 * this edge and clears only when the condition turns false. Staying in the state therefore fires
 * once, and leaving and re-entering it fires again.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.AnimParameters;
using UnityEngine;
using UnityEngine.EventSystems;

public class ListenForAnimatorState : SwitchBladeInitializableBehaviour
{
	public AnimStateHandle State;
	/// <summary>
	/// Compared with State.NormalizedTimeInState, so it is a normalized value, not seconds.
	/// </summary>
	public float MinimumTimeInState;
	private bool Dispatched;
	
	[SwitchBladeInject]
	private List<IActionResponder> Responders;

	protected override void Initialized()
	{
		this.InjectFields();
		
		if (isActiveAndEnabled)
		{
			InitializedThenEnabled();
		}
	}

	protected override void InitializedThenEnabled()
	{
		base.InitializedThenEnabled();
	}

	void LateUpdate()
	{
		if (State.IsInSelectedState && State.NormalizedTimeInState >= MinimumTimeInState)
		{
			if (Dispatched) return;
			Dispatched = true;
			foreach (var responder in Responders)
			{
				responder.DispatchEvent();
			}
		}
		else Dispatched = false;
	}
}
