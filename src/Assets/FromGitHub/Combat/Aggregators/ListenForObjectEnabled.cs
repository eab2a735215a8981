/*
 * Tells every injected responder when this object becomes enabled, handing each a fresh Deferred
 * under typeof(IPromise). The Deferred is resolved when the object is disabled, or when it is
 * enabled again while the old one is still pending. With OnceOnly set, only the first enable
 * dispatches.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenject;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using DALRARA.SwitchBlade.Util;

public class ListenForObjectEnabled : SwitchBladeInitializableBehaviour
{
	public bool OnceOnly = false;
	/// <summary>
	/// Counts every enable, including those skipped by OnceOnly, so Count == 0 holds only before
	/// the first.
	/// </summary>
	int Count = 0;
	[SwitchBladeInject] List<IActionResponder> Responders;
	Deferred IsEnabled;
	
	protected override void Initialized ()
	{
		this.InjectFields();
		if (isActiveAndEnabled)
		{
			InitializedThenEnabled();
		}
	}

	protected override void InitializedThenEnabled ()
	{
		if (!OnceOnly || Count == 0)
		{
			// Settles the previous enable's promise so a stale one is not left pending when a new
			// one replaces it.
			if (IsEnabled != null && IsEnabled.IsPending())
			{
				IsEnabled.Resolve();
			}
			IsEnabled = new Deferred();
			ZenjectSwitchBladeComponentWrapper data = new ZenjectSwitchBladeComponentWrapper(this, new TypeValuePair (typeof(IPromise), IsEnabled));
			foreach (IActionResponder r in Responders)
			{
				r.DispatchEvent(data);
			}
		}
		Count++;
	}

	void OnDisable ()
	{
		if (IsEnabled != null && IsEnabled.IsPending())
		{
			IsEnabled.Resolve();
		}
	}
}
