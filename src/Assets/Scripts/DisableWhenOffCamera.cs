/*
 * Mirrors the visibility of the Renderer on the same GameObject into this component's enabled flag
 * and into every behaviour in EnabledWhenVisible. It checks in LateUpdate and in Unity's
 * visibility callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisableWhenOffCamera : MonoBehaviour
{
	private Renderer r;
	public List<Behaviour> EnabledWhenVisible = new List<Behaviour>();

	void Start ()
	{
		// A Renderer is required on this GameObject, because UpdateVisibility reads it without a
		// null check.
		r = gameObject.GetComponent<Renderer>();
	}
	
	private void LateUpdate()
	{
		UpdateVisibility();
	}

	private void OnBecameVisible()
	{
		UpdateVisibility();
	}

	private void OnBecameInvisible()
	{
		UpdateVisibility();
	}

	private void UpdateVisibility()
	{
		if (enabled != r.isVisible)
		{
			enabled = r.isVisible;
		}

		for (int i = EnabledWhenVisible.Count - 1; i >= 0; i--)
		{
			EnabledWhenVisible[i].enabled = enabled;
		}
	}
}
