using UnityEngine;

// Scene object widening the world map's scroll bounds by extra margins.
public class WorldGraphScrollingPlate : MonoBehaviour, IScrollingPlate
{
	public FloatRectOffset Margins = new FloatRectOffset(0f);

	public FloatRectOffset ExtraScrollingMargins { get { return Margins; } }
}
