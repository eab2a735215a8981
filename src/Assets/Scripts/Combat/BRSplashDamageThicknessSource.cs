/*
 * Exposes the inspector-set Thickness, 1 by default, as a nullable splash thickness that is never
 * null.
 */
using UnityEngine;

public class BRSplashDamageThicknessSource : MonoBehaviour, ISplashDamageThicknessSource
{
    public float Thickness = 1;

    public float? EffectiveSplashThickness => Thickness;
}
