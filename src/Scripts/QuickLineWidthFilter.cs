/*
 * Wraps another sampler and scales its width by a factor lerped from StartWidth to EndWidth by tf;
 * for example, tf 0.5 with 1 and 0 halves the width.
 */
using UnityEngine;

public class QuickLineWidthFilter : IQuickLineSampler
{
	IQuickLineSampler BaseSampler;
	public float StartWidth;
	public float EndWidth;

	public QuickLineWidthFilter(IQuickLineSampler b)
	{
		BaseSampler = b;
	}

	public QuickLineSample InterpolateInWorldSpace(float tf)
	{
		var target = BaseSampler.InterpolateInWorldSpace(tf);
		target.Width *= Mathf.Lerp(StartWidth, EndWidth, tf);
		return target;
	}
}
