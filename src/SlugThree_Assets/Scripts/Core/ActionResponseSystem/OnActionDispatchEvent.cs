/*
 * Action responder that invokes the UnityEvent configured in the Inspector each time an action is
 * dispatched.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.Events;

public class OnActionDispatchEvent : MonoBehaviour, IActionResponder
{
	public UnityEvent ToDispatch = new UnityEvent();
	
	public void DispatchEvent(ISwitchBladeWrapper provider = null)
	{
		ToDispatch.Invoke();
	}
}
