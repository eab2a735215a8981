/*
 * An integer 3D cell coordinate with value equality over x, y and z, a matching hash, and
 * component-wise addition for offsetting one cell by another.
 */
using UnityEngine;

public struct GridCell
{
	public int x, y, z;

	public override bool Equals(object obj)
	{
		if (obj == null || !(obj is GridCell)) return false;
		var cell = (GridCell)obj;
		if (cell.x != x) return false;
		if (cell.y != y) return false;
		if (cell.z != z) return false;
		return true;
	}

	public override int GetHashCode()
	{
		unchecked
		{
			// Starts at 23 and folds in each component times 31; unchecked lets overflow wrap
			// instead of throwing.
			var hash = 23;
			hash = hash * 31 + x;
			hash = hash * 31 + y;
			hash = hash * 31 + z;
			return hash;
		}
	}

	public static GridCell operator +(GridCell c1, GridCell c2)
	{
		var ret = new GridCell();
		ret.x = c1.x + c2.x;
		ret.y = c1.y + c2.y;
		ret.z = c1.z + c2.z;
		return ret;
	}
}
