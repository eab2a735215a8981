public enum ForceEmitMode
{
	AbsoluteDirection,
	RelativeToDirection,
	RelativeToOrigin
}
