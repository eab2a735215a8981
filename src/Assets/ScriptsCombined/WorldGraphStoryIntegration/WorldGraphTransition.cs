/*
 * Serializable inspector data naming a scene and graph nodes; WGTransport reads each locale's
 * scene, origin and waypoint.
 */
using UnityEngine;
using System;

[Serializable]
public class WorldGraphWaypointInScene
{
    public WorldGraphScene Scene;
    public IDWorldGraphNode Waypoint;
}
[Serializable]
public class WorldGraphTransitionLocale
{
    public WorldGraphScene Scene;
    public IDWorldGraphNode Origin;
    public IDWorldGraphNode Waypoint;
}
