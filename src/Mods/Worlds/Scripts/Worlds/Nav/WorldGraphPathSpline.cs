/*
 * Wraps the required CurvySpline component; the getter calls Initialize first, so the cached
 * reference is set even if read before normal initialization.
 */
using DALRARA.SwitchBlade;
using FluffyUnderware.Curvy;
using UnityEngine;

[RequireComponent(typeof(CurvySpline))]
public class WorldGraphPathSpline : SwitchBladeInitializableBehaviour
{
	private CurvySpline Spline;

	protected override void Initialized()
	{
		base.Initialized();
		this.InjectFields();
		Spline = GetComponent<CurvySpline>();
		if(isActiveAndEnabled)
		{
			InitializedThenEnabled();
		}
	}

	public CurvySpline CurvySpline { get { Initialize(); return Spline; } }
}
