/*
 * Moves an AI actor along A* Pathfinding paths and switches it between being a nav-mesh cut
 * obstacle and being a seeking agent. Callers get a lens from OverrideNavigation. While any lens
 * is alive the seeker is on and the cut is off; once all lenses finish, the cut comes back unless
 * the physics rig is active. Lenses plan multi-target paths and request moves. NavigateTo runs a
 * coroutine that slides the rigidbody along the path and resolves that move's promise. Only one
 * move is current at a time: a new move, abandonment or the lens finishing rejects the pending
 * one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pathfinding;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.Promise;
using DALRARA.SwitchBlade.Util.Lenses;

public class AINavAgentController : SwitchBladeInitializableBehaviour {
	[SwitchBladeInject]
	private TileHandlerHelper Helper;
	[SwitchBladeInject]
	private SimplePrefabFactory Factory;

	public float NavVelocity = 8.0f;
	public float ActorRadius = 0.5f;

	/// <summary>
	/// The existence of any live lens here decides the mode chosen in UpdateMode.
	/// </summary>
	private LensManager<AINavAgentLens> IsNavigating = new LensManager<AINavAgentLens>();

	private PhysicsRig Rig;
	private NavmeshCut Obstacle;
	private Seeker Seeker;
	private Rigidbody Rigidbody;
	/// <summary>
	/// Held on the rig while a move runs; released when the move ends or when UpdateMode finds no
	/// pending move.
	/// </summary>
	private ILens LockForcesLens;
	/// <summary>
	/// Promise of the move in progress, replaced by each new NavigateTo.
	/// </summary>
	private Deferred CurrentMove;

	// Initialization function called the first time this instance is used.
	protected override void Initialized () {
		// Inject fields
		this.InjectFields();

		Rig = GetComponent<PhysicsRig>();

		// The cut and the seeker come from this child module, so they exist only after Initialized
		// has run.
		GameObject modulePrefab = Resources.Load<GameObject>("ProgrammerPrefabs/NavModule");
		GameObject module = Factory.InstantiateGameObject(modulePrefab, transform.position, transform.rotation);
		module.transform.SetParent(transform, true);
		module.InitializeChildren();
		
		Rigidbody = GetComponent<Rigidbody>();
		Obstacle = module.GetComponent<NavmeshCut>();
		Seeker = module.GetComponent<Seeker>();
		UpdateMode();
	}
	
	void Update() {
		UpdateMode();
	}
	
	private void UpdateMode() {
	
		bool hasPhysics = Rig.KinematicsModule.IsPhysicallyActive;
		bool hasNavigationLens = IsNavigating.AnyLensesExist();
		
		bool prevNavState = Obstacle.enabled;
		// With a lens present the cut is off and the seeker on; without one the seeker is off and
		// the cut is enabled only while physics is inactive.
		if(hasNavigationLens) {
			Obstacle.enabled = false;
		} else {
			Seeker.enabled = false;
		}
		if(!hasNavigationLens) {
			Obstacle.enabled = !hasPhysics;
		} else {
			Seeker.enabled = true;
		}
		// Graph updates are forced only when the cut's enabled state actually changes.
		if (Obstacle.enabled != prevNavState) {
			Obstacle.ForceUpdate();
			Helper.ForceUpdate();
		}
		
		// Releases the force lock once no move is pending, which covers moves rejected while their
		// coroutine was running.
		if (CurrentMove == null 
		    || !CurrentMove.IsPending()) {
			if (LockForcesLens != null) {
				LockForcesLens.Finish();
				LockForcesLens = null;
			}
		}
	}
	
	public void AbandonNavigation() {
		Initialize();
		if (CurrentMove != null 
		    && CurrentMove.IsPending()) {
			CurrentMove.Reject(new Exception("Move abandoned"));
		}
		// Finishing each lens also rejects its pending move through the Always callback and
		// triggers UpdateMode.
		foreach (ILens lens in IsNavigating.Lenses) {
			lens.Finish();
		}
	}
	
	private IPromise NavigateTo(Vector3 destination, AINavAgentLens lens) {
		Deferred d = new Deferred();
		// A finished lens can no longer move the actor, so the request is rejected immediately.
		if (lens.IsFinished) {
			d.Reject(new Exception("AINavAgentLens already finished"));
			return d;
		}
		StartCoroutine(NavigateTo(destination, lens, d));
		return d;
	}
	
	private IEnumerator NavigateTo(Vector3 destination, AINavAgentLens lens, Deferred toResolve) {
		if (CurrentMove != null 
		    && CurrentMove.IsPending()) {
			CurrentMove.Reject(new Exception("Move interrupted"));
		}
		CurrentMove = toResolve;
		
		// Ties the move to the lens's lifetime, so finishing the lens rejects the move if it is
		// still pending.
		lens.Always(() => {
			if (toResolve.IsPending()) {
				toResolve.Reject(new Exception("Nav lens finished"));
			}
		});
		
		if (LockForcesLens != null) {
			LockForcesLens.Finish();
		}
		LockForcesLens = Rig.KinematicsModule.RequestLockForcesLens();
		
		Path path = Seeker.StartPath(transform.position, destination);
		// Waits frame by frame until the seeker has finished computing the path.
		while (!path.IsDone()) {
			yield return null;
		}
		
		if (path.vectorPath.Count > 1) {
			float len = path.GetTotalLength();
			float travelled = 0.0f;
			float velocity = 0.0f;
			int upperIndex = 1;
			
			// lowestDist and upperDist bound the current segment by cumulative distance. Example:
			// segments of length 2 and 3 with travelled 3.5 give upperIndex 2, bounds 2 and 5, and
			// t 0.5, the midpoint of the second segment.
			float lowestDist = 0;
			float upperDist = Vector3.Distance(path.vectorPath[upperIndex - 1], path.vectorPath[upperIndex]);
			while (toResolve.IsPending()) {
				// The small tolerance ends the loop even though SmoothDamp only approaches the
				// full length.
				if (travelled < len - 0.0001f) {
					// Eases toward the full length with speed capped at NavVelocity, stepping by
					// the fixed time step because each pass waits for FixedUpdate.
					travelled = Mathf.Min(len, Mathf.SmoothDamp(travelled, len, ref velocity, 0.1f, NavVelocity, Time.fixedDeltaTime));
					while (travelled > upperDist) {
						upperIndex++;
						lowestDist = upperDist;
						upperDist += Vector3.Distance(path.vectorPath[upperIndex - 1], path.vectorPath[upperIndex]);
					}
					Vector3 pos = Rig.CalculateNearestGroundPosition(Vector3.Lerp(path.vectorPath[upperIndex - 1], path.vectorPath[upperIndex], Mathf.InverseLerp(lowestDist, upperDist, travelled)));
					Rigidbody.MovePosition(pos);
					yield return new WaitForFixedUpdate();
				} else {
					if (LockForcesLens != null) {
						LockForcesLens.Finish();
						LockForcesLens = null;
					}
					// Drops the actor onto the ground at the exact path end once it has travelled
					// the full length.
					Rig.JumpToGround(path.vectorPath[path.vectorPath.Count - 1]);
					toResolve.Resolve();
				}
			}
		} else {
			// A path with one point or none resolves at once, with no movement.
			toResolve.Resolve();
		}
	}
	
	public IPromise<AINavAgentLens> OverrideNavigation() {
		Initialize();
		Deferred<AINavAgentLens> d = new Deferred<AINavAgentLens>();
		// Unity runs a coroutine up to its first yield inside StartCoroutine, so this promise is
		// already resolved when returned.
		StartCoroutine(OverrideNavigation(d));
		return d;
	}
	
	private IEnumerator OverrideNavigation(Deferred<AINavAgentLens> d) {
		
		AINavAgentLens lens = IsNavigating.CreateLens();
		lens.Parent = this;
		// Every lens re-runs UpdateMode when it finishes, so the cut returns once the last lens
		// ends.
		lens.Always(UpdateMode);
		UpdateMode();
		
		d.Resolve(lens);
		yield break;
	}
	
	public enum AINavMode {
		Navigating,
		Obstacle,
	}
	
	public class AINavAgentLens : Lens {
		internal AINavAgentController Parent;
		
		public Vector3 CurrentPosition {
			get {
				return Parent.transform.position;
			}
		}
		
		public IPromise<NavAgentPlan> CalculatePaths(Vector3[] destinations) {
			Deferred<NavAgentPlan> p = new Deferred<NavAgentPlan>();
			// With pathsForAll false, the search returns a single path toward one of the
			// destinations, and its vectorPath becomes the plan's points.
			MultiTargetPath path = Parent.Seeker.StartMultiTargetPath(CurrentPosition, destinations, false, null, -1);
			path.callback = (o) => {
				p.Resolve(new NavAgentPlan() { Points = o.vectorPath.ToList() });
			};
			return p;
		}
		
		public IPromise NavigateTo(Vector3 destination) {
			return Parent.NavigateTo(destination, this);
		}
	}
	
	// ------------ Data Structures ------------ //
	public class NavAgentPlan {
		public List<Vector3> Points { get; internal set; }
	}
}
