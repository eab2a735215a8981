/*
 * Sums the straight distances between consecutive corners of a Unity NavMeshPath.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

public static class NavMethodExtensions
{
	public static float GetPathLength(this NavMeshPath path)
	{
		// Invalid paths and paths with fewer than two corners count as zero length.
		if (path.status == NavMeshPathStatus.PathInvalid || path.corners.Length < 2) {
			return 0.0f;
		}
		float distance = 0.0f;
		for (int a = path.corners.Length - 2; a >= 0; a--) {
			distance += Vector3.Distance(path.corners[a + 1], path.corners[a]);
		}
		return distance;
	}
}
