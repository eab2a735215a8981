public interface IQuickLineSampler
{
	QuickLineSample InterpolateInWorldSpace(float tf);
}
