/*
 * Action responder that, on dispatch, enables the assigned Behaviour and activates the assigned
 * GameObject, or disables and deactivates them when ReversePolarity is set. Each target is
 * optional and handled independently. With RevertOnExit and a non-null provider, it resolves a
 * promise from the provider and sets each target back to the opposite state in that promise's
 * Always callback. Without a provider, no revert is scheduled.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class EnableComponentOnAction : MonoBehaviour, IActionResponder
{
	public Behaviour Component;
	public GameObject Object;
	public bool ReversePolarity;
	public bool RevertOnExit;
	
	public void DispatchEvent(ISwitchBladeWrapper provider = null)
	{
		if (Component != null)
		{
			Component.enabled = !ReversePolarity;
			if (RevertOnExit && provider != null)
			{
				provider.Resolve<DALRARA.SwitchBlade.Util.Promise.IPromise>().Always(() =>
				{
					Component.enabled = ReversePolarity;
				});
			}
		}
		if (Object != null)
		{
			Object.SetActive(!ReversePolarity);
			if (RevertOnExit && provider != null)
			{
				provider.Resolve<DALRARA.SwitchBlade.Util.Promise.IPromise>().Always(() =>
				{
					Object.SetActive(ReversePolarity);
				});
			}
		}
	}
	
	private void DisableObject(GameObject go)
	{
		Debug.Log("Reverting on exit: " + gameObject.name);
		go.SetActive(ReversePolarity);
	}
}
