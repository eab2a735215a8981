using System;

// Padding on the four sides of a rectangle, in world units.
[Serializable]
public class FloatRectOffset
{
	public float Left;
	public float Right;
	public float Top;
	public float Bottom;

	public FloatRectOffset(float all)
	{
		Left = Right = Top = Bottom = all;
	}

	public void Add(FloatRectOffset other)
	{
		Left += other.Left;
		Right += other.Right;
		Top += other.Top;
		Bottom += other.Bottom;
	}
}
