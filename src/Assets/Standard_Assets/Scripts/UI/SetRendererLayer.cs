/*
 * Applies one sorting layer and order to a chosen set of renderers. The SpecificRenderers list is
 * used when it has entries; otherwise the renderers on this object, or with Recursive also those
 * on its children, inactive ones included. In play mode it refreshes once at Start; in edit mode
 * only explicit Refresh calls apply it.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade.Util;
using UnityEngine;

[AddComponentMenu("Animation/Set Renderer Layer") ]
[ExecuteInEditMode]
public class SetRendererLayer : MonoBehaviour, RefreshTarget
{
	[SerializeField]
	private SortingLayerInfo Info;

	[SerializeField]
	private int SortingOrder;

	public bool Recursive;

	public List<Renderer> SpecificRenderers;

	/// <summary>
	/// A reused buffer: the list overloads of GetComponents and GetComponentsInChildren replace its
	/// contents on each call, so no new list is made per refresh.
	/// </summary>
	List<Renderer> RendererCache = new List<Renderer>();

	public void Start()
	{
		if (Application.isPlaying)
		{
			Refresh();
			enabled = false;
		}
	}

	public void Refresh()
	{
		if (Info != null)
		{
			// A non-empty SpecificRenderers list takes precedence, and Recursive is then ignored.
			if (SpecificRenderers != null && SpecificRenderers.Count > 0)
			{
				foreach (var r in SpecificRenderers)
				{
					UpdateRenderer(r);
				}
			}
			else if (Recursive)
			{
				// The true argument includes inactive children.
				GetComponentsInChildren(true, RendererCache);
				foreach (Renderer r in RendererCache)
				{
					UpdateRenderer(r);
				}
			}
			else
			{
				GetComponents(RendererCache);
				foreach (Renderer r in RendererCache)
				{
					UpdateRenderer(r);
				}
			}
		}
	}

	void UpdateRenderer(Renderer r)
	{
		if (r.GetType() == typeof(SpriteRenderer))
		{
			return;
		}

		if (r.sortingLayerName != Info.LayerName)
		{
			r.sortingLayerName = Info.LayerName;
		}

		if (r.sortingOrder != SortingOrder)
		{
			r.sortingOrder = SortingOrder;
		}
	}
}
