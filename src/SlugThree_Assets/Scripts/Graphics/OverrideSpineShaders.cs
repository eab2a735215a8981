/*
 * Before each render, makes every material on the MeshRenderer use Shader. Only when some material
 * differs does it switch to the renderer's materials property, which gives per-renderer copies.
 * Renderers that already match keep sharing their materials untouched.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class OverrideSpineShaders : SwitchBladeInitializableBehaviour
{
	public Shader Shader;
	MeshRenderer MeshRenderer;
	private Material[] Materials;

	private void Awake()
	{
		MeshRenderer = GetComponent<MeshRenderer>();
	}

	private void OnWillRenderObject()
	{
		if(Shader != null && MeshRenderer != null)
		{
			var matArr = MeshRenderer.sharedMaterials;
			bool modified = false;

			for (int i = matArr.Length - 1; i >= 0; i--)
			{
				if(matArr[i].shader != Shader)
				{
					if (!modified)
					{
						modified = true;
						matArr = MeshRenderer.materials;
					}

					matArr[i].shader = Shader;
				}
			}

			if (modified)
			{
				MeshRenderer.materials = matArr;
			}
		}
	}
}
