/*
 * Builds a flat ribbon mesh along a path from an IQuickLineSampler. Refresh samples NumQuads+1
 * points between FromTF and ToTF into local space and derives a tangent at each. It places two
 * vertices across each tangent, perpendicular to a fixed forward axis, then writes UVs and a strip
 * of two triangles per quad. One mesh instance is created from the MeshFilter, reused, pushed to
 * any MeshCollider and destroyed with the component.
 */
using System.Collections.Generic;
using FluffyUnderware.Curvy;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class QuickLine : MonoBehaviour
{
	/// <summary>
	/// In StretchV mode this is the V value reached at the line's end; in Absolute mode it is the
	/// local-space length covered by one V unit.
	/// </summary>
	public float UVParameter = 1f;

	public enum MeshUV
	{
		StretchV,
		Absolute
	}

	public MeshUV UV;

	public bool SwapUvs;
	public float Offset;
	public float WidthMultiplier = 1f;
	public float DepthOffset;

	[Range(0f, 1f)]
	public float FromTF;

	[Range(0f, 1f)]
	public float ToTF = 1f;

	[Range(0f, 1f)]
	public float UVSmoothing;

	Mesh mMesh;
	/// <summary>
	/// Rotates Vector3.forward into the ribbon's facing axis; the default of 180 degrees about X
	/// gives (0,0,-1). The ribbon widens across both this axis and the tangent, and DepthOffset
	/// moves it back along this axis.
	/// </summary>
	public Vector3 ForwardEulers = new Vector3(180, 0f, 0f);
	public int NumQuads = 20;

	List<Vector3> ApproximationCache;
	List<Vector3> TangentsCache;
	List<float> WidthCache;

	Vector3[] verts;
	int[] tris;
	Vector2[] uvs;

	CurvySplineBase[] splineArray = new CurvySplineBase[1];

	MeshFilter MeshFilter;
	MeshCollider MeshCollider;

	void Awake()
	{
		MeshFilter = GetComponent<MeshFilter>();
		MeshCollider = GetComponent<MeshCollider>();
	}

	void OnDestroy()
	{
		if (mMesh != null)
		{
			DestroyImmediate(mMesh);
		}
	}

	public bool Refresh(IQuickLineSampler sampler)
	{
		// Clearing first means a null sampler or a NumQuads of 0 leaves an empty mesh rather than
		// the old geometry.
		if (mMesh)
		{
			mMesh.Clear();
		}

		if (sampler == null)
		{
			return true;
		}

		// MeshFilter.mesh yields an instance owned by this component, which OnDestroy destroys.
		if (mMesh == null || MeshFilter.sharedMesh == null)
		{
			mMesh = MeshFilter.mesh;
			mMesh.MarkDynamic();
			mMesh.hideFlags = HideFlags.HideInHierarchy;
			mMesh.name = "QuickLineMesh";
		}

		if (NumQuads <= 0)
		{
			return true;
		}
		else
		{
			var t = transform.worldToLocalMatrix;

			var numVisualVertices = (NumQuads + 1);

			if (ApproximationCache == null)
			{
				ApproximationCache = new List<Vector3>(numVisualVertices);
			}

			if (TangentsCache == null)
			{
				TangentsCache = new List<Vector3>(numVisualVertices);
			}

			if (WidthCache == null)
			{
				WidthCache = new List<float>(numVisualVertices);
			}

			ApproximationCache.Clear();
			TangentsCache.Clear();
			WidthCache.Clear();

			// Example: NumQuads 4 with FromTF 0.2 and ToTF 0.6 samples the path at 0.2, 0.3, 0.4,
			// 0.5 and 0.6.
			for (int i = 0; i <= NumQuads; i++)
			{
				var TF = (float) i / (float) NumQuads;

				var fromCurveTF = Mathf.Lerp(FromTF, ToTF, TF);

				var sample = sampler.InterpolateInWorldSpace(fromCurveTF);

				ApproximationCache.Add(t.MultiplyPoint3x4(sample.Position));
				WidthCache.Add(sample.Width);
			}

			// End tangents are one-sided differences, and inner ones slerp halfway between the
			// incoming and outgoing segment vectors.
			for (int i = 0; i <= NumQuads; i++)
			{
				if (i == 0)
				{
					TangentsCache.Add(ApproximationCache[1] - ApproximationCache[0]);
				}
				else if (i == NumQuads)
				{
					TangentsCache.Add(ApproximationCache[NumQuads] - ApproximationCache[NumQuads - 1]);
				}
				else
				{
					var vert = ApproximationCache[i];
					var previousVert = ApproximationCache[i - 1];
					var nextVert = ApproximationCache[i + 1];

					var tangent = Vector3.Slerp(vert - previousVert, nextVert - vert, 0.5f);
					TangentsCache.Add(tangent);
				}
			}

			if (verts == null || verts.Length != numVisualVertices * 2)
			{
				verts = new Vector3[numVisualVertices * 2];
			}

			float totalLength = 0f;

			Vector3 forward = Quaternion.Euler(ForwardEulers) * Vector3.forward;

			for (int i = 0; i <= NumQuads; i++)
			{
				var tangent = TangentsCache[i];

				// Normalizing leaves only the sampled width to set the half-width; a tangent
				// parallel to forward gives a zero side vector, so both vertices of that pair
				// meet.
				var side = Vector3.Cross(tangent, forward);
				side.Normalize();

				// Half the width goes each side, so sample width 2 with multiplier 1 puts the
				// vertices 1 unit either side of the centre.
				var width = side * (WidthCache[i] * WidthMultiplier * 0.5f);

				var start = ApproximationCache[i] - side * Offset - forward * DepthOffset;

				verts[i * 2 + 0] = start - width;
				verts[i * 2 + 1] = start + width;

				if (i > 0)
				{
					totalLength += (ApproximationCache[i] - ApproximationCache[i - 1]).magnitude;
				}
			}

			// Vertices are assigned before UVs and triangles because the mesh checks those against
			// its vertex count.
			mMesh.vertices = verts;

			if (uvs == null || uvs.Length != numVisualVertices * 2)
			{
				uvs = new Vector2[numVisualVertices*2];
			}

			// One component runs across the ribbon (0 on the even edge, 1 on the odd edge) and the
			// other runs along it; SwapUvs exchanges which component is which.
			var upComponentOfUv = SwapUvs ? 0 : 1;
			var downComponentOfUv = SwapUvs ? 1 : 0;

			uvs[0][upComponentOfUv] = 0;
			uvs[0][downComponentOfUv] = 0;
			uvs[1][upComponentOfUv] = 1;
			uvs[1][downComponentOfUv] = 0;

			// With smoothing, each edge first gets its own running arc length, chordU for the even
			// edge and chordV for the odd edge.
			if (UVSmoothing > 0)
			{
				float chordU = 0f;
				float chordV = 0f;

				for (int i = 1; i <= NumQuads; i++)
				{
					chordU += (verts[i * 2] - verts[(i - 1) * 2]).magnitude;
					chordV += (verts[i * 2 + 1] - verts[(i - 1) * 2 + 1]).magnitude;

					uvs[i * 2][upComponentOfUv] = 0;
					uvs[i * 2][downComponentOfUv] = chordU;

					uvs[i * 2 + 1][upComponentOfUv] = 1;
					uvs[i * 2 + 1][downComponentOfUv] = chordV;
				}

				// Partial smoothing blends even index spacing toward each edge's normalized arc
				// length; for example, i/NumQuads 0.5, an edge at 0.6 of its length and
				// UVSmoothing 0.5 give 0.55. The result is then scaled by UVParameter, or by total
				// length over UVParameter.
				if (UVSmoothing < 1)
				{
					if (UV == MeshUV.StretchV) // stretch V
					{
						for (int i = 1; i <= NumQuads; i++)
						{
							var tf = (float) i / (float) NumQuads;

							uvs[i * 2][downComponentOfUv] = Mathf.Lerp(tf, uvs[i * 2][downComponentOfUv] / chordU, UVSmoothing) * UVParameter;
							uvs[i * 2 + 1][downComponentOfUv] = Mathf.Lerp(tf, uvs[i * 2 + 1][downComponentOfUv] / chordV, UVSmoothing) * UVParameter;
						}
					}
					else
					{
						var length = totalLength;

						for (int i = 1; i <= NumQuads; i++)
						{
							var tf = (float) i / (float) NumQuads;

							uvs[i * 2][downComponentOfUv] = Mathf.Lerp(tf, uvs[i * 2][downComponentOfUv] / chordU, UVSmoothing) * length / UVParameter;
							uvs[i * 2 + 1][downComponentOfUv] = Mathf.Lerp(tf, uvs[i * 2 + 1][downComponentOfUv] / chordV, UVSmoothing) * length / UVParameter;
						}
					}					
				}
				else
				{
					// Full smoothing rescales each edge so that it ends at UVParameter (StretchV)
					// or at total length over UVParameter (Absolute).
					if (UV == MeshUV.StretchV) // stretch V
					{
						for (int i = 1; i <= NumQuads; i++)
						{
							uvs[i * 2][downComponentOfUv] /= chordU / UVParameter;
							uvs[i * 2 + 1][downComponentOfUv] /= chordV / UVParameter;
						}
					}
					else
					{
						var length = totalLength / UVParameter;

						for (int i = 1; i <= NumQuads; i++)
						{
							uvs[i * 2][downComponentOfUv] /= chordU / length;
							uvs[i * 2 + 1][downComponentOfUv] /= chordV / length;
						}
					}
				}
			}
			else
			{
				// Without smoothing, both vertices of a pair share one value spaced evenly by
				// sample index; Absolute uses the mean segment length over UVParameter as the
				// step.
				if (UV == MeshUV.StretchV) // stretch V
				{
					for (int i = 1; i <= NumQuads; i++)
					{
						var v = (float) i / (float) NumQuads * UVParameter;

						uvs[i * 2][upComponentOfUv] = 0;
						uvs[i * 2][downComponentOfUv] = v;

						uvs[i * 2 + 1][upComponentOfUv] = 1;
						uvs[i * 2 + 1][downComponentOfUv] = v;
					}
				}
				else
				{
					var length = ((totalLength / (float) NumQuads) / UVParameter);

					for (int i = 1; i <= NumQuads; i++)
					{
						var v = i * length;

						uvs[i * 2][upComponentOfUv] = 0;
						uvs[i * 2][downComponentOfUv] = v;

						uvs[i * 2 + 1][upComponentOfUv] = 1;
						uvs[i * 2 + 1][downComponentOfUv] = v;
					}
				}
			}

			mMesh.uv = uvs;

			// Indices depend only on NumQuads, so they are rebuilt only when that count changes.
			if (tris == null || tris.Length != (numVisualVertices - 1) * 6)
			{
				tris = new int[(numVisualVertices - 1) * 6];

				// Quad i joins pairs i and i+1: for i=0 that gives triangles 2,0,3 and 0,1,3.
				for (int i = 0; i < NumQuads; i++)
				{
					var b = (i + 1) * 2;
					var c = (i + 1) * 2 + 1;
					var a = i * 2;
					var d = i * 2 + 1;

					tris[i * 6 + 0] = b;
					tris[i * 6 + 1] = a;
					tris[i * 6 + 2] = c;

					tris[i * 6 + 3] = a;
					tris[i * 6 + 4] = d;
					tris[i * 6 + 5] = c;
				}
			}

			mMesh.triangles = tris;

			var collider = MeshCollider;
			if (collider != null)
			{
				// Clearing the collider's mesh before reassigning it makes the collider take the
				// changed geometry of the same mesh object.
				collider.sharedMesh = null;
				collider.sharedMesh = mMesh;
			}

			return true;
		}
	}
}
