/*
 * Chooses one action per turn for an AI character and hands it back as a promised plan.
 * ComputePlan tries three things in order. First, it shoots now if any hostile target already has
 * a firing solution. Failing that, it moves toward a spot from which a shot is predicted, either
 * by a fling search or by a nav-mesh path clipped to the maximum move distance. Failing that, with
 * only evasive shot info, it flings to a cell that fewer targets can hit. Initialized caches the
 * character, collider radius and shot agent, and ComputePlan calls Initialize before reading them.
 * If no branch applies, the returned promise is rejected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using DALRARA.SwitchBlade.Util.Lenses;

public class AIModule : SwitchBladeInitializableBehaviour {
	[SwitchBladeInject]
	private ISwitchBladeObjectFactory<BasicShotAndVisGeneratorInfo, ISpecifiedFiringSolutionCalculator> ShotCalculatorFactory;
	[SwitchBladeInject]
	private ISwitchBladeObjectFactory<SpecifiedShotHeuristicRequest, IPathfindingHeuristicCalculator> HeuristicFactory;
	[SwitchBladeInject]
	private CombatState State;

	/// <summary>
	/// Optional debug drawer; every use is null-checked, so planning works when it is absent.
	/// </summary>
	[SwitchBladeInjectOptional]
	private DrawNav DrawNav;

	private AICharacter Character;

	/// <summary>
	/// Built in Initialized with the collider radius passed for both of its first two arguments;
	/// used to predict shots from candidate cells.
	/// </summary>
	private BasicShotAgent BasicShotAgent;

	// Agent Settings
	private float AgentRadius;

	protected override void Initialized() {
		this.InjectFields();

		Character = GetComponent<AICharacter>();
		AgentRadius = GetComponent<SphereCollider>().radius;
		this.BasicShotAgent = new BasicShotAgent(AgentRadius, AgentRadius, Character);
	}

	// Compute a plan for this turn
	public IPromise<Plan> ComputePlan(AINavAgentController.AINavAgentLens lens, BasicShotInfo info = null, BasicShotInfo evasiveInfo = null) {
		// Makes sure the one-time initialization has run, so Character and BasicShotAgent are set
		// before they are read below.
		Initialize();
		// Needs shots left, shooting enabled and primary shot info. If this test fails for any
		// reason, including a null info, control goes to the evasive branch instead.
		if (Character.ResourceState.RemainingShots > 0 && !Character.ResourceState.ShootingIsDisabled && info != null) {
			ISpecifiedFiringSolutionCalculator calculator = ShotCalculatorFactory.Create(
				new BasicShotAndVisGeneratorInfo(info, new VisGeneratorInfo())
			);
			IFiringSolution currentFiringSolution = CalculateCurrentFiringSolution(calculator);
			if (currentFiringSolution != null)
			{
				Plan actionPlan = new Plan();
				actionPlan.Actions = new List<object>();
				actionPlan.Actions.Add(new Shoot { Solution = currentFiringSolution });
				// Returned already resolved, since shooting from where the character stands needs
				// no asynchronous work.
				return new Deferred<Plan>().Resolve(actionPlan);
			} else if (Character.ResourceState.RemainingMoves > 0 && !Character.ResourceState.MovementIsDisabled) {
				// Fling movers search cells with LinearMoveAgent; every other move style paths
				// over the nav mesh.
				if (Character.EnemyClassInfo.MoveStyle == EnemyClass.MovementStyle.Fling) {
					List<IShotTarget> targets = new List<IShotTarget>();
					State.ListHostileTargets(targets);
					// Combines one factory-made heuristic per hostile target to guide the fling
					// search.
					MinimumHeuristicCalculator heuristic = new MinimumHeuristicCalculator(targets.Select(o =>
						HeuristicFactory.Create(new SpecifiedShotHeuristicRequest(info, o))));
					return ComputeFlingMovePlan(
						lens,
						gridInfo => {
							// The search stops at the first cell from which a single shot against
							// the target list is predicted.
							return BasicShotAgent.PredictSingleShot(gridInfo.Cell, targets, calculator) == null ? 
							       LinearMoveAgent.LinearMoveGoalResultMode.NotGoal : LinearMoveAgent.LinearMoveGoalResultMode.FinalGoal;
						}, heuristic);
				} else {
					List<IShotTarget> targets = new List<IShotTarget>();
					State.ListHostileTargets(targets);
					// Shot positions are sampled asynchronously, then a multi-target path is
					// requested toward the valid shot positions.
					return BasicShotAgent.PredictShots(lens, targets, calculator).Then(delegate (BasicShotAgent.BasicShotAgentResult CurrentShotMap) {
						if (DrawNav != null) {
							DrawNav.UpdateSamples(CurrentShotMap);
						}
						return lens.CalculatePaths(CurrentShotMap.ValidShots.Select(o => o.Info.Position).ToArray()).ThenResolveWith(delegate (AINavAgentController.NavAgentPlan navPlan) {
							float dist = Character.EnemyClassInfo.MaxMoveDistance;
							int count = navPlan.Points.Count;
							// An empty path gives a plan with no actions rather than a rejection.
							if (count == 0) {
								Debug.LogWarning("Empty Nav Plan");
								return new Plan() { Actions = new List<object>() };
							}
							// Defaults to the path end, which is kept when the whole path fits
							// within MaxMoveDistance.
							Vector3 destination = navPlan.Points[count - 1];
							float currentDist = 0.0f;
							// Walks the segments and cuts the path at the move limit. Example:
							// points (0,0,0), (4,0,0), (4,0,6) with a limit of 7. The first
							// segment adds 4. The second has delta 6, and 4+6 > 7, so t =
							// InverseLerp(4,10,7) = 0.5 and the destination is (4,0,3).
							for (int a = 1; a < count; a++) {
								float delta = (navPlan.Points[a] - navPlan.Points[a - 1]).magnitude;
								if (currentDist + delta > dist) {
									destination = Vector3.Lerp(navPlan.Points[a - 1], navPlan.Points[a], Mathf.InverseLerp(currentDist, currentDist + delta, dist));
									currentDist = dist;
									break;
								} else {
									currentDist += delta;
								}
							}
							if (DrawNav != null) {
								DrawNav.UpdateMovePath(navPlan.Points);
							}
							Plan plan = new Plan() { Actions = new List<object>() };
							plan.Actions.Add(new Move { Destination = destination });
							return plan;
						});
					});
				}				
			}
		} else if (Character.ResourceState.RemainingMoves > 0 
		           && !Character.ResourceState.MovementIsDisabled 
		           && evasiveInfo != null) {
			// Reached only when the shooting test above failed, with moves left and evasive info
			// supplied.
			ISpecifiedFiringSolutionCalculator calculator = ShotCalculatorFactory.Create(
				new BasicShotAndVisGeneratorInfo(evasiveInfo, new VisGeneratorInfo())
			);
		
			List<IShotTarget> targets = new List<IShotTarget>();
			State.ListHostileTargets(targets);
			
			// Baseline taken from the current position: how many targets can hit it now, and the
			// summed distance to all targets. The goal lambda captures both and tightens them as
			// better cells are found.
			int lowestNumHits = 0;
			float lowestDist = 0.0f;
			foreach (IShotTarget target in targets) {
				IFiringSolution solution = calculator.Calculate(target, Character);
				if (solution != null) {
					lowestNumHits++;
				}
				lowestDist += Vector3.Distance(target.TargetCollider.transform.position, Character.transform.position);
			}
			
			return ComputeFlingMovePlan(
				lens,
				cell => {
					// Cells needing more moves than remain are rejected outright.
					if (cell.Distance.NumMoves > Character.ResourceState.RemainingMoves) {
						return LinearMoveAgent.LinearMoveGoalResultMode.InvalidMove;
					}
					int numHits = 0;
					float currentDist = 0.0f;
					
					foreach (IShotTarget target in targets) {
						if (BasicShotAgent.PredictSingleShot(cell.Cell, target, calculator) != null) {
							numHits++;
							// Stops early once this cell is hit by more targets than the best so
							// far.
							if (numHits > lowestNumHits) {
								return LinearMoveAgent.LinearMoveGoalResultMode.NotGoal;
							}
						}
						// A target without a collider is measured from the world origin.
						Vector3 position = Vector3.zero;
						if (target.TargetCollider) {
							position = target.TargetCollider.transform.position;
						}
						currentDist += Vector3.Distance(position, cell.Cell.Position);
						
						// Tested after each target on running totals, so the cell is dropped as
						// soon as its hits reach the best count and its partial distance reaches
						// the best sum. With a best of 0 hits, any cell whose partial distance
						// reaches the best sum is dropped.
						if (numHits >= lowestNumHits 
						    && currentDist >= lowestDist) {
							return LinearMoveAgent.LinearMoveGoalResultMode.NotGoal;
						}
					}
					
					// The surviving cell becomes the new best, and later cells must beat these
					// tightened values.
					lowestNumHits = numHits;
					lowestDist = currentDist;
					return LinearMoveAgent.LinearMoveGoalResultMode.NewBestGoal;
				}, null);
		}
		
		// Reached when no branch returned, for example when shooting was allowed but no target had
		// a solution and no moves remained.
		Deferred<Plan> failure = new Deferred<Plan>();
		failure.Reject(new Exception("no valid plans"));
		return failure;
	}
	
	private IPromise<Plan> ComputeFlingMovePlan(AINavAgentController.AINavAgentLens lens, LinearMoveAgent.CheckGoalDelegate goalFunc, IPathfindingHeuristicCalculator heuristic = null) {
		// Without a supplied heuristic the search uses a flat one.
		if (heuristic == null) {
			heuristic = new FlatHeuristicCalculator();
		}
		// The search is limited to MaxMoveDistance. Only the first entry of Moves becomes the
		// fling destination, while the whole list is drawn.
		return LinearMoveAgent.Compute(goalFunc, heuristic, lens, Character.EnemyClassInfo.MaxMoveDistance).ThenResolveWith(delegate (LinearMoveAgent.LinearMovePath moveResult) {
			Plan plan = new Plan() { Actions = new List<object>() };
			plan.Actions.Add(new Fling { Destination = moveResult.Moves[0] });
			if (DrawNav != null) {
				DrawNav.UpdateMovePath(moveResult.Moves.ToList());
			}
			return plan;
		});
	}

	/// <summary>
	/// Returns the first non-null solution in target-list order, with no ranking between targets,
	/// or null when none exists.
	/// </summary>
	private IFiringSolution CalculateCurrentFiringSolution(ISpecifiedFiringSolutionCalculator calculator)
	{
		List<IShotTarget> targets = new List<IShotTarget>();
		State.ListHostileTargets(targets);
		foreach (IShotTarget target in targets)
		{
			IFiringSolution currentFiringSolution = calculator.Calculate(target, Character);
			if (currentFiringSolution != null)
			{
				return currentFiringSolution;
			}
		} 
		return null;
	}

	public class Move {
		public Vector3 Destination { get; internal set; }
	}
	public class Fling {
		public Vector3 Destination { get; internal set; }
	}
	public class Shoot {
		public IFiringSolution Solution { get; internal set; }
	}
	/// <summary>
	/// Actions are untyped, so consumers tell Move, Fling and Shoot apart by their runtime type.
	/// </summary>
	public class Plan {
		public List<object> Actions { get; internal set; }
	}
}
