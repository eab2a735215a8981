/*
 * Tests whether a GameObject's layer is set in a mask: layer 3 checks bit 1 << 3 = 8.
 */
using UnityEngine;

public static class LayerMaskExtensions
{
    public static bool Includes(this LayerMask layerMask, GameObject obj)
    {
        int objMask = 1 << obj.layer;
        if ((layerMask.value & objMask) != 0)
        {
            return true;
        }
        return false;
    }
}
