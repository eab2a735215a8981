/*
 * Exposes the inspector-set SplashRadius, 5 by default, as a nullable radius that is never null.
 */
using UnityEngine;

public class BRSplashDamageRadiusSource : MonoBehaviour, ISplashDamageRadiusSource
{
    public float SplashRadius = 5;

    public float? EffectiveSplashRadius => SplashRadius;
}
