/*
 * Derives scroll bounds from the first recast graph's forced bounds, padded on every axis. When
 * spawn points exist, the bounds are flattened to zero height at the highest spawn point's y. An
 * empty spawn list leaves Height null, so the full 3D bounds are used.
 */
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;

public class NavMeshBoundsService : IScrollAgentBoundsService
{
    private readonly float Padding;
    private readonly RecastGraph Graph;
    private readonly float? Height;

    public NavMeshBoundsService(AstarPath path, CombatConstants constants, List<PlayerSpawnPoint> allSpawnPoints)
    {
        // First throws if no graph is a RecastGraph.
        Graph = path.graphs.First(o => o is RecastGraph) as RecastGraph;
        Padding = constants.ArenaBoundsPadding;

        if (allSpawnPoints.Count > 0)
        {
            Height = allSpawnPoints[0].transform.position.y;
            for (int i = 1; i < allSpawnPoints.Count; i++)
            {
                var pos = allSpawnPoints[i].transform.position;
                var posY = pos.y;
                // Keeps the maximum: spawn heights 1, 3 and 2 give a Height of 3.
                if (Height != null && posY > Height.Value)
                    Height = posY;
            }
        }
    }

    public Bounds LevelBounds
    {
        get
        {
            var toReturn = Graph.forcedBounds;
            // Expand grows the size by this amount, so each face moves out by half the padding.
            toReturn.Expand(new Vector3(Padding, Padding, Padding));
            if (Height != null)
            {
                toReturn.center = new Vector3(toReturn.center.x, Height.Value, toReturn.center.z);
                toReturn.extents = new Vector3(toReturn.extents.x, 0f, toReturn.extents.z);
            }
            return toReturn;
        }
    }
}
