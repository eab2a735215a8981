/*
 * Exposes an assigned SphereCollider's radius as a shot radius. The wrapper is created on first
 * access and reads Collider.radius live, which is the local, unscaled radius. Property never
 * returns null, so TryGetProperty always succeeds.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

public class SphereColliderShotRadiusSourceBehaviour : MonoBehaviour, IPropertySource<IShotRadiusSource>
{
    public SphereCollider Collider;
    private SphereColliderShotRadiusSource Source;
    public IShotRadiusSource Property
    {
        get
        {
            if (Source == null) Source = new SphereColliderShotRadiusSource(Collider);
            return Source;
        }
    }
    public bool TryGetProperty(out IShotRadiusSource result)
    {
        result = Property;
        return result != null;
    }
}

public class SphereColliderShotRadiusSource: IShotRadiusSource
{
    private SphereCollider Col;
    public SphereColliderShotRadiusSource(SphereCollider col) { Col = col; }
    public float Radius { get => Col.radius; }
}
