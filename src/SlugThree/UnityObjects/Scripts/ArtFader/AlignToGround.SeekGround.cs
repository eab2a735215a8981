using UnityEngine;

public partial class AlignToGround
{
    // Casts a sphere of the given radius straight down from origin; hit is the point where it first touches ground in mask.
    public static bool SeekGround(Vector3 origin, float radius, LayerMask mask, out Vector3 hit)
    {
        RaycastHit raycastHit;
        if (Physics.SphereCast(origin, radius, Vector3.down, out raycastHit, Mathf.Infinity, mask))
        {
            hit = raycastHit.point;
            return true;
        }

        hit = origin;
        return false;
    }
}
