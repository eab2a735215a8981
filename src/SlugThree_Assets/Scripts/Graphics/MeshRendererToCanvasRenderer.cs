/*
 * Draws a MeshRenderer's mesh through a CanvasRenderer, in edit mode as well, by pushing the
 * shared mesh and copies of its materials in every LateUpdate. The copies use
 * WorldConstants.SpineCanvasShader. They are rebuilt only when their count no longer matches the
 * renderer's materials or the canvas renderer's slot count.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

[RequireComponent(typeof(CanvasRenderer))]
[ExecuteInEditMode]
public class MeshRendererToCanvasRenderer : MonoBehaviour {
	
	
	
	public Material[] Materials;
	
	
	void LateUpdate ()
	{
		MeshFilter filter = GetComponent<MeshFilter>();
		MeshRenderer renderer = GetComponent<MeshRenderer>();
		CanvasRenderer canvasRenderer = GetComponent<CanvasRenderer>();

		var mesh = filter.sharedMesh;

		canvasRenderer.SetMesh(mesh);

		var materials = renderer.sharedMaterials;
		if (Materials == null || materials.Length != Materials.Length || canvasRenderer.materialCount != Materials.Length)
		{
			var shader = this.InjectResolveType<WorldConstants>().SpineCanvasShader;
			// The old copies were created here, so they are destroyed before the array is
			// replaced; otherwise they would stay allocated.
			for (int i = 0; Materials != null && i < Materials.Length; i++) DestroyImmediate(Materials[i]);
			Materials = new Material[materials.Length];
			for (int i = 0; i < Materials.Length; i++)
			{
				Materials[i] = new Material(materials[i]);
				Materials[i].shader = shader;
			}
			canvasRenderer.materialCount = Materials.Length;
		}

		for (int i = 0; i < Materials.Length; i++)
		{
			canvasRenderer.SetMaterial(Materials[i], i);
		}
	}

	/// <summary>
	/// Clearing on disable keeps the canvas from drawing the last mesh it was given.
	/// </summary>
	private void OnDisable()
	{
		var canvasRenderer = GetComponent<CanvasRenderer>();
		canvasRenderer.SetMesh(null);
		canvasRenderer.Clear();
	}
}
