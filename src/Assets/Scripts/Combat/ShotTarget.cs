/*
 * Makes a GameObject's own Collider a shot target, looked up on every access, and reports success
 * only once Property is set.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

public class ShotTarget : MonoBehaviour, IPropertySource<IShotTarget>, IShotTarget
{
    public Collider TargetCollider { get { return GetComponent<Collider>(); } }
    public IShotTarget Property { get; set; }

    public bool TryGetProperty(out IShotTarget result)
    {
        result = Property;
        return result != null;
    }
}
