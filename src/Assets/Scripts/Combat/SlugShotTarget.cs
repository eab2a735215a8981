using UnityEngine;
using DALRARA.SwitchBlade;

public class ShotTarget : MonoBehaviour, IPropertySource<IShotTarget>
{
    public IShotTarget Property { get; set; }

    public bool TryGetProperty(out IShotTarget result)
    {
        result = Property;
        return result != null;
    }
}
