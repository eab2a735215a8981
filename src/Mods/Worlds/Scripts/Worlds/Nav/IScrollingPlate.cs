public interface IScrollingPlate
{
	FloatRectOffset ExtraScrollingMargins { get; }
}
