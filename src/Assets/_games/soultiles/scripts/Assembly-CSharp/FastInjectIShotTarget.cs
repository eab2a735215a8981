using DALRARA.SwitchBlade;
using UnityEngine;

public static class FastInjectShotTargetExtensions
{
    public static IShotTarget FastInjectIShotTarget(this Collider col, bool optional = false)
    {
        return col.InjectResolveType<IShotTarget>(optional);
    }
}
