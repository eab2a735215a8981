/*
 * Samples a polyline built from indexed points and per-point widths, mapping a parameter in 0..1
 * to a position and width by distance along the line. SetPoint and Clear mark the data dirty. The
 * next InterpolateInWorldSpace rebuilds a cumulative-distance table with Clean, binary-searches
 * it, and blends linearly between the two neighbouring points.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArrayQuickLineSampler : IQuickLineSampler
{
	List<Vector3> PointsCache = new List<Vector3>();
	List<float> TFCache = new List<float>();
	List<float> WidthCache = new List<float>();

	bool IsDirty = true;

	/// <summary>
	/// Fills TFCache with each point's running distance divided by the total length, so the entries
	/// ascend from 0 to 1; for example, points at x=0, 1 and 3 give 0, 1/3 and 1.
	/// </summary>
	void Clean()
	{
		IsDirty = false;
		TFCache.Clear();
		var count = PointsCache.Count;

		float distance = 0f;
		for (int i = 0; i < count; i++)
		{
			if (i > 0)
			{
				distance += (PointsCache[i] - PointsCache[i - 1]).magnitude;
			}

			TFCache.Add(distance);
		}

		for (int i = 0; i < count; i++)
		{
			TFCache[i] = TFCache[i] / distance;
		}
	}

	public void SetPoint(int index, Vector3 pos, float width = 1f)
	{
		// Grows both lists so any index can be set; points in the gaps are zero with width 1.
		while (PointsCache.Count - 1 < index)
		{
			PointsCache.Add(new Vector3());
		}

		while (WidthCache.Count - 1 < index)
		{
			WidthCache.Add(1f);
		}

		PointsCache[index] = pos;
		WidthCache[index] = width;
		IsDirty = true;
	}

	public void Clear()
	{
		PointsCache.Clear();
		WidthCache.Clear();
		IsDirty = true;
	}

	public QuickLineSample InterpolateInWorldSpace(float tf)
	{
		if (IsDirty)
		{
			Clean();
		}

		if (PointsCache.Count == 0)
		{
			return new QuickLineSample()
			{
				Position = Vector3.zero,
				Width = 1f,
			};
		}

		// List.BinarySearch returns the index of an exact match, or otherwise the bitwise
		// complement of the index of the first larger entry.
		int index = TFCache.BinarySearch(tf);

		if (index < 0)
		{
			// Clamping to 1 sends a tf below the first entry to the first segment. Example: with
			// entries 0, 1/3 and 1, tf 0.5 gives index 2 and blend (0.5-1/3)/(2/3)=0.25.
			index = Mathf.Max(~index, 1);

			// A tf past the last entry returns the last point unblended.
			if (index == PointsCache.Count)
			{
				return new QuickLineSample()
				{
					Position = PointsCache[PointsCache.Count - 1],
					Width = WidthCache[PointsCache.Count - 1],
				};
			}
			else
			{
				float blend = Mathf.InverseLerp(TFCache[index - 1], TFCache[index], tf);

				return new QuickLineSample()
				{
					Position = Vector3.Lerp(PointsCache[index - 1], PointsCache[index], blend),
					Width = Mathf.Lerp(WidthCache[index - 1], WidthCache[index], blend),
				};
			}
		}
		else
		{
			return new QuickLineSample()
			{
				Position = PointsCache[index],
				Width = WidthCache[index],
			};
		}
	}
}
