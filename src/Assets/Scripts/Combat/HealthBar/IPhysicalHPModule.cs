using UnityEngine;

public interface IPhysicalHPModule
{
    void DoDamage(decimal hits, Vector3 impulse);
}
