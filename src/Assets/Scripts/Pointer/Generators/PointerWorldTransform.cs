/*
 * Value pairing a world position with the NormalTowardsSurface vector, stored exactly as given.
 */
using UnityEngine;

public struct PointerWorldTransform
{
    public PointerWorldTransform(Vector3 position, Vector3 normalTowardsSurface)
    {
        Position = position;
        NormalTowardsSurface = normalTowardsSurface;
    }

    public Vector3 Position;
    public Vector3 NormalTowardsSurface;
}
