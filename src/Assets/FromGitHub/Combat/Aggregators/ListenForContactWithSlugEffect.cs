/*
 * Relays new valid SlugEffectTracker contacts to every injected responder. With IgnoreSelf set, it
 * drops contacts whose tracker is this object's own tracker. Initialization injects fields and
 * subscribes to OnNewContact when active, and OnDisable unsubscribes. Each remaining contact is
 * wrapped with its IPromise under typeof(IPromise).
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using System.Collections.Generic;
using Zenject;
using DALRARA.SwitchBlade.Util.Promise;

public class ListenForContactWithSlugEffect : SwitchBladeInitializableBehaviour
{
	public bool IgnoreSelf = true;
	[SwitchBladeInject] List<IActionResponder> Responders;
	[SwitchBladeInject] IValidContactList<SlugEffectTracker> ValidContacts;
	/// <summary>
	/// Optional injection, so this can stay null when the object has no tracker of its own.
	/// </summary>
	[SwitchBladeInjectOptional] SlugEffectTracker ThisTracker;
	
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
		ValidContacts.OnNewContact += ValidContacts_OnNewContact;
	}
	
	void OnDisable ()
	{
		ValidContacts.OnNewContact -= ValidContacts_OnNewContact;
	}

	void ValidContacts_OnNewContact (SlugEffectTracker arg1, IPromise arg2)
	{
		// Example: with IgnoreSelf true, a contact reported for this object's own tracker returns
		// here without dispatching; with it false, that contact is dispatched like any other.
		if (IgnoreSelf)
		{
			if (arg1 == ThisTracker)
			{
				return;
			}
		}
		ZenjectSwitchBladeComponentWrapper data = new ZenjectSwitchBladeComponentWrapper(arg1, new TypeValuePair (typeof(IPromise), arg2));

		foreach (IActionResponder r in Responders)
		{
			r.DispatchEvent(data);
		}
	}
}
