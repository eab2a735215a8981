using UnityEngine;

public partial class BRTargetableTerrainShotMapper
{
    private bool MapRaycastHit(RaycastHit hit, out BasicRecipeMappedShot mapped)
    {
        if (!ShouldBlockTerrain(hit.collider))
        {
            mapped = default(BasicRecipeMappedShot);
            return false;
        }
        var target = new BasicRecipeMappedShotTarget(hit.point, hit.normal, false, ShouldBlockTerrain, TerrainBlockingMask);
        mapped = new BasicRecipeMappedShot(new BasicRecipeMappedShotLocation(new PointerWorldTransform(hit.point, hit.normal), target));
        return true;
    }
}
