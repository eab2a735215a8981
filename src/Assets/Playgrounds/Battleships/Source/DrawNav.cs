/*
 * Draws editor gizmos for whatever navigation samples, valid shots and move path callers last
 * pushed in through the update methods. Drawing only reads these cached references, so nothing
 * here recomputes them. Blue spheres mark samples, red spheres mark shots and green spheres mark
 * the path.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade.Util;
using UnityEngine;

public class DrawNav : MonoBehaviour
{
    /// <summary>
    /// Shot markers are raised by this value, and path markers by twice it, so path spheres sit
    /// above shot spheres at the same spot.
    /// </summary>
    private static readonly float AgentRadius = 0.5f;

    private List<Vector3> CurrentMovePath = new List<Vector3>();
    private ICollection<Vector3> CurrentSamples;
    private BasicShotAgent.BasicShotAgentResult CurrentShotMap;

    public void UpdateSamples(ICollection<Vector3> navSamples)
    {
        CurrentSamples = navSamples;
    }

    public void UpdateSamples(BasicShotAgent.BasicShotAgentResult shotSamples)
    {
        CurrentShotMap = shotSamples;
    }

    public void UpdateMovePath(List<Vector3> movePath)
    {
        CurrentMovePath = movePath;
    }

    private void OnDrawGizmos()
    {
        if (CurrentSamples != null)
            foreach (var point in CurrentSamples)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawSphere(point, 0.1f);
            }

        if (CurrentShotMap != null)
            foreach (var point in CurrentShotMap.ValidShots)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawSphere(point.Info.Position + new Vector3(0f, AgentRadius, 0f), 0.25f);
            }

        for (var i = 0; i < CurrentMovePath.Count; i++)
        {
            Gizmos.color = Color.green;
            // Path sphere radius grows linearly from 0.25 at the first point to 0.5 at the last.
            // With 3 points, index 1 gives t = 0.5 and a radius of 0.375. A single-point path uses
            // t = 1, which avoids dividing by zero.
            Gizmos.DrawSphere(
                CurrentMovePath[i] + new Vector3(0f, AgentRadius * 2f, 0f),
                Mathf.Lerp(0.25f, 0.5f, CurrentMovePath.Count > 1 ? i / (CurrentMovePath.Count - 1f) : 1f));
        }
    }
}
