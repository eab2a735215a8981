using UnityEngine;
using DALRARA.SwitchBlade;

/// <summary>
/// Utility class used by PlayerSpawnPoint to perform a downward spherecast to locate a suitable Spawn Position
/// </summary>
public class SpawnPointSelector
{
    private Transform Transform;
    private float Radius;

    /// <summary>
    /// Stores the given transform and the min radius for searching.
    /// </summary>
    /// <param name="t"></param>
    /// <param name="radius"></param>
    public SpawnPointSelector(Transform t, float radius)
    {
        Transform = t;
        Radius = radius;
    }

    /// <summary>
    /// Performs a physics spherecast at the given transforms position with the given min radius to locate a suitable spawn point for the player
    /// </summary>
    public Vector3 SpawnPoint
    {
        get
        {
            // The fallback is Radius above the transform. For example, Radius 0.5 at (2, 3, 0)
            // gives (2, 3.5, 0).
            var spawnPoint = Transform.position + new Vector3(0, Radius, 0);

            var firmSpawnPoint = TestForSpawnPoint(Transform);
            if (firmSpawnPoint != null)
            {
                spawnPoint = firmSpawnPoint.Value;
            }
            return spawnPoint;
        }
    }

    static Vector3? TestForSpawnPoint(Transform transform)
    {
        RaycastHit hit;
        // Ground must lie within 1 unit below the transform. Anything farther counts as no ground.
        if (Physics.Raycast(new Ray(transform.position, Vector3.down), out hit, 1f ))
        {
            return hit.point;
        }
        return null;
    }

    public static void DrawGizmos(Transform transform, Color color)
    {
        Gizmos.color = color;
        var firmSpawnPoint = TestForSpawnPoint(transform);
        if (firmSpawnPoint != null)
        {
            var matrix = new Matrix4x4();
            // A scale of (1, 0, 1) flattens the sphere into a disc drawn 0.05 above the hit point.
            matrix.SetTRS(firmSpawnPoint.Value + new Vector3(0, 0.05f, 0), Quaternion.identity, new Vector3(1, 0, 1));
            Gizmos.matrix = matrix;
            Gizmos.DrawSphere(Vector3.zero, 0.5f);
        }
        else
        {
            // With no ground found, a full sphere is drawn at the transform itself.
            Gizmos.DrawSphere(transform.position, .5f);
        }
    }
}
