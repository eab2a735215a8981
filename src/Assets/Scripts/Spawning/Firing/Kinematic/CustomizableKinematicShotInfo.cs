/*
 * Immutable spawn parameters for the prefab-free CustomKinematicShotFactory: start position,
 * launch velocity, optional point-blank direction, collider radius, gravity flag, player-ignore
 * flag, lifetime and fire instructions. Every field is readonly, so ChangeInstructions builds a
 * copy that keeps every other value and swaps only the instructions. The constructor takes its
 * parameters in a different order from the field declarations.
 */
using UnityEngine;

public struct CustomizableKinematicShotInfo
{
    public readonly Vector3 Position;
    public readonly Vector3 Velocity;
    public readonly Vector3? PointBlankVelocity;
    public readonly bool UseGravity;
    public readonly bool IgnorePlayers;
    public readonly FireInstructions Instructions;
    public readonly float ColliderRadius;
    public readonly float Lifetime;


    public CustomizableKinematicShotInfo(
        Vector3 position,
        float colliderRadius,
        Vector3 velocity,
        Vector3? pointBlankVelocity,
        bool useGravity,
        bool ignorePlayers,
        float lifetime,
        FireInstructions instructions
    )
    {
        Position = position;
        ColliderRadius = colliderRadius;
        Velocity = velocity;
        PointBlankVelocity = pointBlankVelocity;
        UseGravity = useGravity;
        IgnorePlayers = ignorePlayers;
        Lifetime = lifetime;
        Instructions = instructions;
    }

    public CustomizableKinematicShotInfo ChangeInstructions(FireInstructions newInstructions)
    {
        return new CustomizableKinematicShotInfo(
            Position,
            ColliderRadius,
            Velocity,
            PointBlankVelocity,
            UseGravity,
            IgnorePlayers,
            Lifetime,
            newInstructions
        );
    }
}
