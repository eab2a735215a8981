/*
 * Remaining-distance estimates for the path search. MinimumHeuristicCalculator returns the
 * smallest estimate among the calculators it wraps. FlatHeuristicCalculator always returns 0,
 * which makes the search order by cost alone, and its factory ignores the target it is given.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public interface IPathfindingHeuristicCalculator
{
	float EstimateDistance(Vector3 fromPosition);
}


class MinimumHeuristicCalculator : IPathfindingHeuristicCalculator
{
	List<IPathfindingHeuristicCalculator> Calculators = new List<IPathfindingHeuristicCalculator>();


	public MinimumHeuristicCalculator(IEnumerable<IPathfindingHeuristicCalculator> calculators)
	{
		Calculators.AddRange(calculators);
	}

	public float EstimateDistance(Vector3 fromPosition)
	{
		// With no calculators, float.MaxValue is returned.
		var min = float.MaxValue;
		foreach (var c in Calculators)
		{
			var dist = c.EstimateDistance(fromPosition);
			if (dist < min) min = dist;
		}
		return min;
	}
}


class FlatHeuristicCalculator : IPathfindingHeuristicCalculator
{
	public float EstimateDistance(Vector3 fromPosition)
	{

		return 0f;
	}

	public class Factory : IFactory<IShotTarget, IPathfindingHeuristicCalculator>, DALRARA.SwitchBlade.ISwitchBladeObjectFactory<IShotTarget, IPathfindingHeuristicCalculator>
	{
		public IPathfindingHeuristicCalculator Create(IShotTarget param)
		{
			return new FlatHeuristicCalculator();
		}
	}
}
