/*
 * Action responder that calls ApplyTrigger on the selected animator parameter each time an action
 * is dispatched. The provider argument is ignored.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using DALRARA.SwitchBlade.Util.AnimParameters;
using UnityEngine.Events;

public class OnActionSetMecanimTrigger : MonoBehaviour, IActionResponder
{
	[LimitAnimParameter(LimitAnimParameterType.Trigger)] public AnimParameterSelector ToTrigger;
	
	public void DispatchEvent(DALRARA.SwitchBlade.ISwitchBladeWrapper provider = null)
	{
		ToTrigger.ApplyTrigger();
	}
}
