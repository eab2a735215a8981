/*
 * Immutable wrapper that exposes one shot target as IShotOriginProvider.Origin through an explicit
 * property.
 */
using UnityEngine;

public struct ShotOriginProvider : IShotOriginProvider
{
    public ShotOriginProvider(IShotTarget origin)
    {
        Origin = origin;
    }
    public readonly IShotTarget Origin;
    IShotTarget IShotOriginProvider.Origin {
        get {
            return Origin;
        }
    }
}
