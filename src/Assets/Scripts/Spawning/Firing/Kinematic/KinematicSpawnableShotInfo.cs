/*
 * Immutable spawn data for KinematicSpawnableShot.Factory: prefab, world position, launch
 * velocity, optional point-blank direction and fire instructions. KinematicFiringSolution.Execute
 * builds one per firing. Because the fields are readonly, ChangeInstructions returns a copy that
 * differs only in its instructions.
 */
using UnityEngine;

public struct KinematicSpawnableShotInfo
{
    public readonly KinematicSpawnableShot Prefab;
    public readonly Vector3 Position;
    public readonly Vector3 Velocity;
    public readonly Vector3? PointBlankVelocity;
    public readonly FireInstructions Instructions;


    public KinematicSpawnableShotInfo(
        KinematicSpawnableShot prefab,
        Vector3 position,
        Vector3 velocity,
        Vector3? pointBlankVelocity,
        FireInstructions instructions
    )
    {
        Prefab = prefab;
        Position = position;
        Velocity = velocity;
        PointBlankVelocity = pointBlankVelocity;
        Instructions = instructions;
    }

    public KinematicSpawnableShotInfo ChangeInstructions(FireInstructions newInstructions)
    {
        return new KinematicSpawnableShotInfo(Prefab, Position, Velocity, PointBlankVelocity, newInstructions);
    }
}
