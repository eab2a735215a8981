/*
 * Exposes the serialized class info as a property source. An unassigned field makes TryGetProperty
 * return false.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class EnemyClassSource : MonoBehaviour, IPropertySource<EnemyClassInfo>
{
    public EnemyClassInfo ClassInfo;

    public EnemyClassInfo Property
    {
        get { return ClassInfo; }
    }

    public bool TryGetProperty(out EnemyClassInfo result)
    {
        result = Property;
        return result != null;
    }
}
