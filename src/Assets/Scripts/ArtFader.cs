/*
 * Combines values from registered controllers into material properties on a set of renderers, once
 * per frame in LateUpdate. Controllers get a lens from RequestLens, RequestColorLens or
 * RequestNumberLens. Each frame the opacity values are multiplied together, and the color and
 * number values are multiplied per property name. The results are then written to every renderer's
 * material. The first time a property is touched for a renderer, its current material value is
 * stored, and that stored value is written back whenever no lens targets the property.
 */
using System;
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Lenses;
using UnityEngine;
using Random = UnityEngine.Random;

public class ArtFader : SwitchBladeInitializableBehaviour
{

	[SerializeField]
	private List<Renderer> Renderers = new List<Renderer>();
	/// <summary>
	/// Parallel to Renderers by index: entry i holds the first-seen values of renderer i, so
	/// Renderers and these lists must grow together through CreateDictionary.
	/// </summary>
	private List<Dictionary<string, Color>> InitialColorValues = new List<Dictionary<string, Color>>();
	private List<Dictionary<string, float>> InitialFloatValues = new List<Dictionary<string, float>>();

	private LensManager<MutableLens<IArtFaderController>, IArtFaderController> OpacityLensManager = new LensManager<MutableLens<IArtFaderController>, IArtFaderController>();
	private LensManager<MutableLens<IArtFaderNumberController>, IArtFaderNumberController> NumberLensManager = new LensManager<MutableLens<IArtFaderNumberController>, IArtFaderNumberController>();
	private LensManager<MutableLens<IArtFaderColorController>, IArtFaderColorController> ColorLensManager = new LensManager<MutableLens<IArtFaderColorController>, IArtFaderColorController>();

	/// <summary>
	/// Per-frame products of all number lenses, keyed by property name; cleared at the start of
	/// each LateUpdate.
	/// </summary>
	private Dictionary<string, float> NumberCache = new Dictionary<string, float>();
	private Dictionary<string, Color> ColorCache = new Dictionary<string, Color>();

	protected override void Initialized()
	{
		this.InjectFields();

		foreach (Renderer r in Renderers)
		{
			CreateDictionary(r);
		}
	}

	/// <summary>
	/// The returned lens carries the controller, whose Opacity is read every LateUpdate for as long
	/// as the lens stays in the manager's list.
	/// </summary>
	public ILens RequestLens(IArtFaderController controller)
	{
		MutableLens<IArtFaderController> faderLens = OpacityLensManager.CreateLens();
		faderLens.SetData(controller);
		return faderLens;
	}

	public ILens RequestColorLens(IArtFaderColorController c)
	{
		MutableLens<IArtFaderColorController> faderLens = ColorLensManager.CreateLens();
		faderLens.SetData(c);
		return faderLens;
	}

	public ILens RequestNumberLens(IArtFaderNumberController c)
	{
		MutableLens<IArtFaderNumberController> faderLens = NumberLensManager.CreateLens();
		faderLens.SetData(c);
		return faderLens;
	}

	/// <summary>
	/// Use this instead of adding to Renderers directly, so the stored-value dictionaries stay
	/// aligned by index.
	/// </summary>
	public void AddRenderer(Renderer renderer)
	{
		Renderers.Add(renderer);
		CreateDictionary(renderer);
	}

	private void CreateDictionary(Renderer r)
	{
		Dictionary<string, Color> c = new Dictionary<string, Color>();
		InitialColorValues.Add(c);

		Dictionary<string, float> f = new Dictionary<string, float>();
		InitialFloatValues.Add(f);
	}

	private void LateUpdate()
	{
		// Product of all opacity lenses: 0.5 and 0.8 give 0.4, and with none it stays 1, leaving
		// alpha unchanged.
		float opa = 1f;
		if (OpacityLensManager.Lenses.Count > 0)
		{
			for (int i = OpacityLensManager.Lenses.Count - 1; i >= 0; i--)
			{
				opa *= OpacityLensManager.Lenses[i].Data.Opacity;
			}

			//Update _Color material properties
			for (int i = Renderers.Count - 1; i >= 0; i--)
			{
				// _Color is recorded only while opacity lenses exist, but once recorded it stays,
				// so the original alpha is restored after the last opacity lens ends.
				if (!InitialColorValues[i].ContainsKey("_Color") && Renderers[i].material.HasProperty("_Color"))
				{
					InitialColorValues[i].Add("_Color", Renderers[i].material.GetColor("_Color"));
				}
			}
		}

		ColorCache.Clear();
		NumberCache.Clear();

		for (int i = ColorLensManager.Lenses.Count - 1; i >= 0; i--)
		{
			string s = ColorLensManager.Lenses[i].Data.FadeColorPropertyName;
			Color c = ColorLensManager.Lenses[i].Data.FadeColor;

			for (int j = Renderers.Count -1; j >= 0; j--)
			{
				// Record the untouched value before any write, because later frames overwrite the
				// material.
				if (!InitialColorValues[j].ContainsKey(s) && Renderers[j].material.HasProperty(s))
				{
					InitialColorValues[j].Add(s, Renderers[j].material.GetColor(s));
				}
			}

			Color l;
			// Lenses on the same property multiply component-wise: (1,0.5,1,1) and (0.5,1,1,1)
			// give (0.5,0.5,1,1). The product replaces the stored value instead of scaling it.
			if (ColorCache.TryGetValue(s, out l))
			{
				l = l * c;
				ColorCache[s] = l;
			}
			else
			{
				ColorCache.Add(s, c);
			}
		}

		for (int i = NumberLensManager.Lenses.Count - 1; i >= 0; i--)
		{
			string s = NumberLensManager.Lenses[i].Data.FadeNumberPropertyName;
			float c = NumberLensManager.Lenses[i].Data.FadeNumber;

			for (int j = Renderers.Count -1; j >= 0; j--)
			{
				if (!InitialFloatValues[j].ContainsKey(s) && Renderers[j].material.HasProperty(s))
				{
					InitialFloatValues[j].Add(s, Renderers[j].material.GetFloat(s));
				}
			}

			float m;
			// Same rule for floats: lenses of 2 and 0.25 on one property give 0.5.
			if (NumberCache.TryGetValue(s, out m))
			{
				m = m * c;
				NumberCache[s] = m;
			}
			else
			{
				NumberCache.Add(s, c);
			}
		}

		// Every property recorded for a renderer is rewritten each frame, with the lens product if
		// any lens targets it, otherwise with the stored original.
		for (int i = Renderers.Count -1; i >= 0; i--)
		{
			foreach (KeyValuePair<string, Color> c in InitialColorValues[i])
			{
				if (Renderers[i].material.HasProperty(c.Key))
				{
					Color col = c.Value;

					if (ColorCache.ContainsKey(c.Key))
					{
						col = ColorCache[c.Key];
					}

					// Opacity scales only the alpha of _Color, applied after any color lens
					// product.
					if (c.Key == "_Color")
					{
						col.a = col.a * opa;
					}

					Renderers[i].material.SetColor(c.Key, col);
				}
			}

			foreach (KeyValuePair<string, float> c in InitialFloatValues[i])
			{
				if (Renderers[i].material.HasProperty(c.Key))
				{
					float fl = c.Value;

					if (NumberCache.ContainsKey(c.Key))
					{
						fl = NumberCache[c.Key];
					}

					Renderers[i].material.SetFloat(c.Key, fl);
				}
			}
		}
	}
}
