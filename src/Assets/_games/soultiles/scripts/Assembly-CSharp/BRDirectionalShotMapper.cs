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
        if (request.ScreenPosition != null)
        {
            var ray = Camera.main.ScreenPointToRay(request.ScreenPosition.Value);
            var dot = -Vector3.Dot(Vector3.up, ray.direction.normalized);
            var difference = ray.origin.y - request.Shooter.ShotOrigin.y;
            var intersectionOffset = ray.direction.normalized * difference / dot;
            var intersection = ray.origin + intersectionOffset;
            
            var target = new BasicRecipeMappedShotTarget(intersection, null, allowPlaneProjection: true,
                shouldShotBeBlocked: BRTargetableTerrainShotMapper.ShouldBlockTerrain, shouldShotBeBlockedMask: BRTargetableTerrainShotMapper.ShouldBlockTerrainMask);

            var location = new BasicRecipeMappedShotLocation(targetOrNull: target);
            return new BasicRecipeMappedShot(locationOrNull: location);
        }

        return default(BasicRecipeMappedShot);
    }

    public BasicRecipeMappedShot TryMapShotTarget(IShotTarget t, IShooter shooter)
    {
        var targetPosition = t.TargetCollider.transform.position;
        targetPosition.y = shooter.ShotOrigin.y;

        var target = new BasicRecipeMappedShotTarget(targetPosition, null, allowPlaneProjection: true,
            shouldShotBeBlocked: BRTargetableTerrainShotMapper.ShouldBlockTerrain, shouldShotBeBlockedMask: BRTargetableTerrainShotMapper.ShouldBlockTerrainMask);

        var location = new BasicRecipeMappedShotLocation(targetOrNull: target);

        var result = new BasicRecipeMappedShot(
            locationOrNull: location
        );

        return result;
    }
}
