/*
 * Maps aiming input to shots that travel on a horizontal plane at the shooter's shot-origin
 * height. A screen position is turned into a camera ray and intersected with that plane. A chosen
 * target is flattened onto that height. Either way, the result is a target-only mapped shot that
 * ignores players and uses BRTargetableTerrainShotMapper's terrain-blocking delegate and mask.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.Video;

using Random = UnityEngine.Random;

public class BRDirectionalShotMapper : MonoBehaviour, IBasicRecipeShotMapper
{
    public BasicRecipeMappedShot TryMapRaycast(PointerFiringSolutionRequest request)
    {
        // With no screen position there is nothing to project, so the default mapped shot is
        // returned.
        if (request.ScreenPosition != null)
        {
            var ray = Camera.main.ScreenPointToRay(request.ScreenPosition.Value);
            // dot is minus the ray's vertical component, so difference / dot is the distance along
            // the ray to the shooter's height. For example, camera y 10, shooter y 1, direction y
            // -0.5: dot 0.5, difference 9, distance 18, and 18 * -0.5 drops exactly 9 units.
            var dot = -Vector3.Dot(Vector3.up, ray.direction.normalized);
            var difference = ray.origin.y - request.Shooter.ShotOrigin.y;
            var intersectionOffset = ray.direction.normalized * difference / dot;
            var intersection = ray.origin + intersectionOffset;
            
            var target = new BasicRecipeMappedShotTarget(intersection, null, shotShouldIgnorePlayers: true,
                flightDelegate: BRTargetableTerrainShotMapper.ShouldBlockTerrain, flightDelegateMask: BRTargetableTerrainShotMapper.ShouldBlockTerrainMask);

            var location = new BasicRecipeMappedShotLocation(null, mappedShot: target);
            return new BasicRecipeMappedShot(mappedLocation: location);
        }

        return default(BasicRecipeMappedShot);
    }

    public BasicRecipeMappedShot TryMapShotTarget(IShotTarget t, IShooter shooter)
    {
        var targetPosition = t.TargetCollider.transform.position;
        // Uses the target's x and z but keeps the shot level with the shooter.
        targetPosition.y = shooter.ShotOrigin.y;

        var target = new BasicRecipeMappedShotTarget(targetPosition, null, shotShouldIgnorePlayers: true,
            flightDelegate: BRTargetableTerrainShotMapper.ShouldBlockTerrain, flightDelegateMask: BRTargetableTerrainShotMapper.ShouldBlockTerrainMask);

        var location = new BasicRecipeMappedShotLocation(null, mappedShot: target);

        return new BasicRecipeMappedShot(
            mappedLocation: location
        );
    }
}
