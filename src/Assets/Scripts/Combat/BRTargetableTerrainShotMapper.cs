/*
 * Maps shot requests onto terrain points. A target is mapped by casting straight down from its
 * transform onto layer 0 or Water. A pointer request is mapped by trying each raycast from
 * BRLobPathGenerator.FiringRequestToRaycasts in order. Both use MapRaycastHit and return a default
 * value with a null MappedLocation when nothing maps.
 */
using UnityEngine;

public partial class BRTargetableTerrainShotMapper : MonoBehaviour, IBasicRecipeShotMapper
{
    /// <summary>
    /// The bit value 1 selects layer 0, and it is combined with the Water layer's bit.
    /// </summary>
    private static readonly int TerrainBlockingMask = 1 | LayerMask.GetMask("Water");
    public BasicRecipeMappedShot TryMapShotTarget(IShotTarget t, IShooter shooter)
    {
        RaycastHit raycast;

        if(Physics.Raycast(new Ray(t.TargetCollider.transform.position, Vector3.down), out raycast, float.MaxValue, TerrainBlockingMask)
            && MapRaycastHit(raycast, out BasicRecipeMappedShot mapped))
        {
            return mapped;
        }

        return default(BasicRecipeMappedShot);
    }

    public BasicRecipeMappedShot TryMapRaycast(PointerFiringSolutionRequest request)
    {
        // Returns the first raycast that maps, so the order of the raycasts decides which hit
        // wins.
        foreach(var raycast in BRLobPathGenerator.FiringRequestToRaycasts(request))
        {
            if(MapRaycastHit(raycast, out BasicRecipeMappedShot mapped))
            {
                return mapped;
            }
        }
        return default(BasicRecipeMappedShot);
    }

    public static bool ShouldBlockTerrain(Collider col)
    {
        // Shift binds tighter than &, so this tests the collider's layer bit against the mask.
        return (1 << col.gameObject.layer & TerrainBlockingMask) != 0;
    }
    public static int ShouldBlockTerrainMask { get => TerrainBlockingMask; }
}
