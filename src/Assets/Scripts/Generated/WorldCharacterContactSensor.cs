using DALRARA.SwitchBlade.Util;
using UnityEngine;

/// <summary>
/// Physics zone handler that catches human players.
/// </summary>
public class WorldCharacterContactSensor : PhysicsZoneHandler3D<WorldPlayerCharacter> {
    protected override WorldPlayerCharacter ObjectForCollider(Collider t) {
        // Looks only on the collider's own object, not its parents. Colliders without the
        // component give null.
        return t.GetComponent<WorldPlayerCharacter>();
    }
}
