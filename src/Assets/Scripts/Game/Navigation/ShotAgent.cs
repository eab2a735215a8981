/*
 * Finds nav mesh cells from which the agent has a shot. PredictShots samples the graph around the
 * agent and, for each sampled cell, asks the firing-solution calculator for each target, firing
 * from a shooter raised ShotHeight above the cell. Cells with at least one non-null solution are
 * collected together with their per-target solutions. The promise is resolved inside the sampler
 * callback, before the sampler returns to its pool.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;



public class BasicShotAgent
{
	private float ShotHeight;
	private float HorizontalOffsetRadius;
	private IShotTarget SelfTarget;
	public BasicShotAgent(float shotHeight, float horizontalOffsetRadius, IShotTarget selfTarget)
	{
		ShotHeight = shotHeight;
		HorizontalOffsetRadius = horizontalOffsetRadius;
		SelfTarget = selfTarget;
	}

	public IPromise<BasicShotAgentResult> PredictShots(AINavAgentController.AINavAgentLens lens, IEnumerable<IShotTarget> targets, ISpecifiedFiringSolutionCalculator calculator)
	{
		Deferred<BasicShotAgentResult> result = new Deferred<BasicShotAgentResult>();
		NavMeshSample.QueueSample(lens.CurrentPosition, sampler =>
		{
			// Resolves even when the list is empty; this method never rejects.
			List<BasicShotPredictionInfo> validShots = new List<BasicShotPredictionInfo>();
			foreach (var info in sampler.SampledInfos)
			{
				var pred = PredictSingleShot(info, targets, calculator);
				if(pred != null) validShots.Add(pred);
			}
			result.Resolve(new BasicShotAgentResult{ ValidShots = validShots });
		});
		return result;
	}

	public BasicShotPredictionInfo PredictSingleShot(NavMeshSample.GridCellInfo info, IEnumerable<IShotTarget> targets, ISpecifiedFiringSolutionCalculator calculator)
	{
		// The dictionary is created only on the first hit, so a null return means no target had a
		// solution.
		Dictionary<IShotTarget, IFiringSolution> validSolutions = null;
		foreach (var t in targets)
		{
			var sol = calculator.Calculate(t, new Shooter(info.Position + new Vector3(0, ShotHeight, 0), HorizontalOffsetRadius, SelfTarget));
			if (sol != null)
			{
				if (validSolutions == null) validSolutions = new Dictionary<IShotTarget, IFiringSolution>();
				// A target listed twice makes Dictionary.Add throw.
				validSolutions.Add(t, sol);
			}
		}
		if (validSolutions != null) return new BasicShotPredictionInfo{ Info = info, ValidSolutions = validSolutions };
		return null;
	}

	/// <summary>
	/// The single-target form of the overload above, returning null when the calculator gives no
	/// solution.
	/// </summary>
	public BasicShotPredictionInfo PredictSingleShot(NavMeshSample.GridCellInfo info, IShotTarget target, ISpecifiedFiringSolutionCalculator calculator)
	{
		Dictionary<IShotTarget, IFiringSolution> validSolutions = null;
		var sol = calculator.Calculate(target, new Shooter(info.Position + new Vector3(0, ShotHeight, 0), HorizontalOffsetRadius, SelfTarget));
		if (sol != null)
		{
			if (validSolutions == null) validSolutions = new Dictionary<IShotTarget, IFiringSolution>();
			validSolutions.Add(target, sol);
		}
		if (validSolutions != null) return new BasicShotPredictionInfo { Info = info, ValidSolutions = validSolutions };
		return null;
	}
	public class BasicShotAgentResult
	{
		public List<BasicShotPredictionInfo> ValidShots
		{
			get; internal set;
		}
	}

	public class BasicShotPredictionInfo
	{
		public NavMeshSample.GridCellInfo Info
		{
			get; internal set;
		}

		public Dictionary<IShotTarget, IFiringSolution> ValidSolutions
		{
			get; internal set;
		}
	}
}
