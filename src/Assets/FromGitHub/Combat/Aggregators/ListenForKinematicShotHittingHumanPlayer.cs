/*
 * Listens to the injected shot dispatcher's OnShotHitTarget event. For each hit collider it
 * resolves a FriendlyCharacter from it, and it forwards that character, wrapped, to every injected
 * responder. OnDisable removes the listener.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using System.Collections.Generic;
using Zenject;
using DALRARA.SwitchBlade.Util.Promise;

public class ListenForKinematicShotHittingHumanPlayer : SwitchBladeInitializableBehaviour
{
	[SwitchBladeInject] IShotHitTargetDispatcher Explode;
	[SwitchBladeInject] List<IActionResponder> Responders;
	
	protected override void Initialized ()
	{
		this.InjectFields();
		Explode.OnShotHitTarget.AddListener(DoResponse);
	}
	
	protected override void InitializedThenEnabled ()
	{
		Explode.OnShotHitTarget.AddListener(DoResponse);
	}
	
	void OnDisable ()
	{
		Explode.OnShotHitTarget.RemoveListener(DoResponse);
	}
	
	void DoResponse (Collider c)
	{
        // Colliders that resolve to no FriendlyCharacter produce no dispatch at all.
        FriendlyCharacter f = c.InjectResolveType<FriendlyCharacter>(true, null);
		if (f != null)
		{
			var data = new ZenjectSwitchBladeComponentWrapper(f);
			foreach(var r in Responders)
			{
				r.DispatchEvent(data);
			}
		}
	}
}
