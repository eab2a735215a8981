/*
 * Maps aiming input to shots at players. A screen ray is walked nearest hit first. The first
 * Interaction-layer collider that resolves to a shot target becomes the target, and the first
 * blocking collider becomes a ground location instead. TryMapShotTarget builds the mapped shot
 * with a flight delegate that decides which colliders stop the projectile, optionally including
 * players other than the intended target.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.Video;
using DALRARA.SwitchBlade;

using Random = UnityEngine.Random;

public class BRPlayerShotMapper : MonoBehaviour, IBasicRecipeShotMapper
{
    public bool AvoidUntargetedPlayers = false;

    /// <summary>
    /// Layer bit 1 is Unity's Default layer, combined here with the Water layer; these masks are
    /// computed once per class.
    /// </summary>
    static readonly int BlockingMask = 1 | LayerMask.GetMask("Water");
    static readonly int InteractionMask = LayerMask.GetMask("Interaction");
    static readonly int PlayerMask = LayerMask.GetMask("Player");

    public BasicRecipeMappedShot TryMapRaycast(PointerFiringSolutionRequest request)
    {
        foreach (var hit in BRLobPathGenerator.FiringRequestToRaycasts(request))
        {
            // An Interaction hit with no shot target falls through to the blocking check below
            // rather than ending the search.
            if ((1 << hit.collider.gameObject.layer & InteractionMask) != 0)
            {
                var t = hit.collider.InjectResolveType<IShotTarget>(true, null);
                if (t != null)
                {
                    return TryMapShotTarget(t, request.Shooter);
                }
            }

            if (ShouldObstructShot(hit.collider))
            {
                // Aiming at blocking geometry gives a plain location at the hit point facing up,
                // with no target.
                var location = new BasicRecipeMappedShotLocation(new PointerWorldTransform(hit.point, Vector3.up), null);
                return new BasicRecipeMappedShot(mappedLocation: location);
            }
        }

        return default(BasicRecipeMappedShot);
    }

    public BasicRecipeMappedShot TryMapShotTarget(IShotTarget shotTarget, IShooter shooter)
    {
        var b = shotTarget.TargetCollider.bounds;
        var target = new BasicRecipeMappedShotTarget(shotTarget.TargetCollider.transform.position, null, false, 
            flightDelegate: 
            col => {
                // When AvoidUntargetedPlayers is on, any player collider other than the intended
                // target stops the shot.
                if (AvoidUntargetedPlayers && (1 << col.gameObject.layer & PlayerMask) != 0)
                {
                    var other = col.FastInjectIShotTarget(true);
                    if (other != shotTarget)
                        return true;
                }
                return (1 << col.gameObject.layer & BlockingMask) != 0;
            }, 
            PlayerMask | BlockingMask);

        var p = shotTarget.TargetCollider.transform.position;
        // The location sits under the target at the bottom of its collider bounds, while the shot
        // target itself aims at the transform position.
        p.y = b.min.y;

        return new BasicRecipeMappedShot(
            mappedLocation: new BasicRecipeMappedShotLocation(new PointerWorldTransform(p, Vector3.up), target));
    }

    private bool ShouldObstructShot(Collider col)
    {
        return (1 << col.gameObject.layer & BlockingMask) != 0;
    }
}
