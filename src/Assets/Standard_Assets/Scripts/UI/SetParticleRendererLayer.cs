/*
 * Copies one sorting layer name and sorting order onto the renderers of particle systems on this
 * object, or on it and its children when Recursive is set, and it also runs in edit mode.
 */
using DALRARA.SwitchBlade.Util;
using UnityEngine;

[AddComponentMenu("Animation/Set Particle Renderer Layer") ]
[ExecuteInEditMode]
public class SetParticleRendererLayer : MonoBehaviour, RefreshTarget
{
	[SerializeField]
	private SortingLayerInfo Info;

	[SerializeField]
	private int SortingOrder;

	public bool Recursive;

	public void Refresh()
	{
		// With no Info assigned, Refresh changes no renderer.
		if (Info != null)
		{
			if (Recursive)
			{
				foreach (ParticleSystem ps in GetComponentsInChildren(typeof(ParticleSystem)))
				{
					UpdateRenderer(ps.GetComponent<Renderer>());
				}
			}
			else
			{
				foreach (ParticleSystem ps in GetComponents(typeof(ParticleSystem)))
				{
					UpdateRenderer(ps.GetComponent<Renderer>());
				}
			}
		}
	}

	void UpdateRenderer(Renderer r)
	{
		// Sprite renderers are skipped and keep their own layer and order.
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
