using UnityEngine;

public struct QuickLineSample
{
	public Vector3 Position;
	public float Width;
}
