/*
 * SlugEffectContactSensor is a 3D physics zone handler over SlugEffectTracker objects, and a
 * tracker removes its own GameObject through GameplayDestroy.
 */
using UnityEngine;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade;
using Pathfinding;

public class SlugEffectContactSensor : PhysicsZoneHandler3D<SlugEffectTracker>
{
    
}

public class SlugEffectTracker : MonoBehaviour
{
    public void RemoveGameObject()
    {
        gameObject.GameplayDestroy();
    }
}
