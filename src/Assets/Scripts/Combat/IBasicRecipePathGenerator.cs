using System.Collections.Generic;
using UnityEngine;

public interface IBasicRecipePathGenerator
{
    bool TryGetPath(IShooter shooter, float radius, Vector3 targetPoint, Vector3? normalTowardsTargetPoint, List<Vector3> path, out BasicRecipePath result);
}
