/*
 * Builds and fires shots for a slug power out of child components spawned from the configured
 * prefabs. Initialized creates the mapper, path-generator and power-component prefabs under this
 * object. It then gathers the interfaces those children expose into the lists that every later
 * query reads. Calculate maps a target or a pointer ray through each shot mapper, asks the path
 * generators for candidate paths, scores each path by the fraction that flies clear of blocking
 * colliders, and keeps the best. A valid result becomes a FiringSolution whose Execute spawns the
 * shot, runs the shot post-processors and reports knockback. The radius properties report the
 * largest value any gathered source offers.
 */
using System.Collections.Generic;
using System.Linq;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using UnityEngine;

/// <summary>
/// Both accessor pairs return this instance, so one component serves as pointer and specified
/// generator, calculator and visualizer spawner.
/// </summary>
public class BRSlugPower : SwitchBladeInitializableBehaviour, ISlugPowerGenerator, IEffectiveRadiusSource, ISplashDamageRadiusSource, ISplashDamageThicknessSource, IPointerFlightPathCalculator, IPointerFiringSolutionVisGenerator, ISpecifiedFiringSolutionCalculator, ISpecifiedFiringSolutionVisGenerator, ISpecifiedSlugPowerGenerator
{
	public enum FiringArcStuff
	{
		ShortRangeHighArc,
		LongRange,
		SuckerPunch
	}

	public enum TargetType
	{
		TerrainOnly,
		CharactersOnly,
		FriendlyCharactersOnly,
		EnemyCharactersOnly
	}

	public enum TargetingMode
	{
		DragAndDrop,
		Directional
	}

	/// <summary>
	/// Solution stays null when the pointer reaches a location without a target or path, or when no
	/// path cleared its threshold; the crosshair transform is still returned.
	/// </summary>
	private class PointerFiringSolution : IPointerFiringSolution
	{
		public IFiringSolution Solution { get; set; }

		public PointerWorldTransform? WorldTransform { get; set; }
	}

	private class FiringSolution : IFiringSolution
	{
		public BRSlugPower Parent;

		public ISwitchBladeObjectFactory<CustomizableKinematicShotInfo, KinematicSpawnableShot> ShotFactory;

		public CustomizableKinematicShotInfo CachedInfo;

		/// <summary>
		/// Builds the shot from the cached info with the per-fire instructions swapped in, then
		/// post-processes it and optionally reports knockback to the shooter's delegate.
		/// </summary>
		public void Execute(FireInstructions instructions)
		{
			KinematicSpawnableShot shot = ShotFactory.Create(CachedInfo.ChangeInstructions(instructions));
			// Post-processors run in list order: one per SpawnWithShotPrefabs entry, then the base
			// shot prefab processor, then those found on spawned children.
			for (int count = Parent.AllShotPostProcessors.Count, i = 0; i < count; i++)
			{
				Parent.AllShotPostProcessors[i].PostProcess(shot);
			}
			if (instructions.ShotResultDelegate != null)
			{
				// Knockback is summed over all generators and pushed opposite the shot's
				// horizontal direction; e.g. velocity (3,4,0) gives (-3,0,0), normalized to
				// (-1,0,0), times a total of 2 gives (-2,0,0). A purely vertical velocity
				// normalizes to zero, so no push.
				float knockback = 0f;
				foreach (IBasicRecipeKnockbackGenerator generator in Parent.AllShotResultGenerators)
				{
					knockback += generator.CalculateKnockback();
				}
				Vector3 knockbackVector = CachedInfo.Velocity * -1f;
				knockbackVector.y = 0f;
				knockbackVector.Normalize();
				knockbackVector *= knockback;
				instructions.ShotResultDelegate.ApplyShotResult(new ShotResult(new AimResult(CachedInfo.Velocity), knockbackVector));
			}
		}
	}

	/// <summary>
	/// Carries what ComputeSolution found from one ComputeSolution call to
	/// TryConstructFiringSolution or the pointer Calculate.
	/// </summary>
	private struct ShotComputationResult
	{
		public BasicRecipeMappedShot? BestMappedShot;

		public BasicRecipePath? BestPath;

		/// <summary>
		/// This is the CachedBestApproximatedPath list itself, not a copy, so the next
		/// ComputeSolution call overwrites it.
		/// </summary>
		public List<Vector3> BestApproximation;

		/// <summary>
		/// True only when some path's clear fraction exceeded that path's
		/// MinimumUnobstructedPathPercent.
		/// </summary>
		public bool IsValidSolution;
	}

	[SwitchBladeInject]
	private SimplePrefabFactory Factory;

	[SwitchBladeInject]
	private ISwitchBladeObjectFactory<CustomizableKinematicShotInfo, KinematicSpawnableShot> ShotFactory;

	[SwitchBladeInject]
	private ISwitchBladeObjectFactory<Transform, VisGeneratorInfo, RadialShotVisualizer> RadialVisualizerFactory;

	[SerializeField]
	[Header("Shot Calculation Components")]
	private List<GameObject> ShotMapperPrefabs = new List<GameObject>();

	[SerializeField]
	private List<GameObject> PathGeneratorPrefabs = new List<GameObject>();

	[SerializeField]
	private List<GameObject> PowerComponentPrefabs = new List<GameObject>();

	[SerializeField]
	[Header("Spawn Onto Shots")]
	private List<GameObject> SpawnWithShotPrefabs = new List<GameObject>();

	/// <summary>
	/// Each shot mapper paired with one shared list holding every path generator; filled in
	/// Initialized.
	/// </summary>
	private List<KeyValuePair<IBasicRecipeShotMapper, IList<IBasicRecipePathGenerator>>> AllGuidanceSystems = new List<KeyValuePair<IBasicRecipeShotMapper, IList<IBasicRecipePathGenerator>>>();

	private List<IEffectiveRadiusSource> AllRadiusSources = new List<IEffectiveRadiusSource>();

	private List<ISplashDamageRadiusSource> AllSplashDamageSources = new List<ISplashDamageRadiusSource>();

	private List<IBasicRecipeShotPostProcessor> AllShotPostProcessors = new List<IBasicRecipeShotPostProcessor>();

	private List<IBasicRecipeVisPostProcessor> AllVisPostProcessors = new List<IBasicRecipeVisPostProcessor>();

	private List<IBasicRecipeTargetCondition> AllConditions = new List<IBasicRecipeTargetCondition>();

	private List<IBasicRecipeKnockbackGenerator> AllShotResultGenerators = new List<IBasicRecipeKnockbackGenerator>();

	private List<ISplashDamageThicknessSource> AllThicknessSources = new List<ISplashDamageThicknessSource>();

	/// <summary>
	/// Points of the best path so far, cut short at the first blocking hit; reused across calls and
	/// cleared whenever the best shot changes.
	/// </summary>
	private List<Vector3> CachedBestApproximatedPath = new List<Vector3>();

	/// <summary>
	/// Radius of the spawned shot and of the reported flight path; path search and obstruction
	/// tests use it scaled by ShotRadiusFuzzScale, 0.1 × 2 = 0.2.
	/// </summary>
	public static readonly float ShotRadius = 0.1f;

	public static readonly float ShotRadiusFuzzScale = 2f;

	ISpecifiedFiringSolutionVisGenerator ISpecifiedSlugPowerGenerator.VisGenerator
	{
		get
		{
			return this;
		}
	}

	ISpecifiedFiringSolutionCalculator ISpecifiedSlugPowerGenerator.Calculator
	{
		get
		{
			return this;
		}
	}

	IVisualizedSpecifiedFiringSolutionCalculator ISpecifiedFiringSolutionVisGenerator.SpawnVisualizer(VisGeneratorInfo info)
	{
		// The resolved calculator must be a Component, or the cast throws, because the vis
		// post-processors need its GameObject.
		IVisualizedSpecifiedFiringSolutionCalculator result = this.InjectResolveType<IVisualizedSpecifiedFiringSolutionCalculator>();
		GameObject gameObject = ((Component)result).gameObject;
		using (List<IBasicRecipeVisPostProcessor>.Enumerator enumerator = AllVisPostProcessors.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				enumerator.Current.PostProcess(gameObject);
			}
		}
		return result;
	}

	/// <summary>
	/// Largest radius among sources that report one, null when none does; sources giving null, 2
	/// and 3.5 yield 3.5.
	/// </summary>
	public float? EffectiveRadius
	{
		get
		{
			float? result = null;
			using (IEnumerator<IEffectiveRadiusSource> enumerator = AllRadiusSources.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IEffectiveRadiusSource current = enumerator.Current;
					if (current.EffectiveRadius.HasValue)
					{
						if (!result.HasValue)
						{
							float? effectiveRadius = current.EffectiveRadius;
							result = effectiveRadius.Value;
						}
						else if (result.Value < current.EffectiveRadius.Value)
						{
							result = current.EffectiveRadius.Value;
						}
					}
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Same rule as EffectiveRadius, applied to the splash radius sources.
	/// </summary>
	public float? EffectiveSplashRadius
	{
		get
		{
			float? result = null;
			using (IEnumerator<ISplashDamageRadiusSource> enumerator = AllSplashDamageSources.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ISplashDamageRadiusSource current = enumerator.Current;
					if (current.EffectiveSplashRadius.HasValue)
					{
						if (!result.HasValue)
						{
							float? effectiveSplashRadius = current.EffectiveSplashRadius;
							result = effectiveSplashRadius.Value;
						}
						else if (result.Value < current.EffectiveSplashRadius.Value)
						{
							result = current.EffectiveSplashRadius.Value;
						}
					}
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Same rule as EffectiveRadius, applied to the splash thickness sources.
	/// </summary>
	public float? EffectiveSplashThickness
	{
		get
		{
			float? result = null;
			using (IEnumerator<ISplashDamageThicknessSource> enumerator = AllThicknessSources.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ISplashDamageThicknessSource current = enumerator.Current;
					if (current.EffectiveSplashThickness.HasValue)
					{
						if (!result.HasValue)
						{
							float? effectiveSplashThickness = current.EffectiveSplashThickness;
							result = effectiveSplashThickness.Value;
						}
						else if (result.Value < current.EffectiveSplashThickness.Value)
						{
							result = current.EffectiveSplashThickness.Value;
						}
					}
				}
			}
			return result;
		}
	}

	protected override void Initialized()
	{
		// Injection must come first because Factory is used to instantiate every prefab below.
		this.InjectFields();
		List<Transform> spawnedObjects = new List<Transform>();
		List<IBasicRecipeShotMapper> shotMappers = new List<IBasicRecipeShotMapper>();
		List<IBasicRecipePathGenerator> pathGenerators = new List<IBasicRecipePathGenerator>();
		using (List<GameObject>.Enumerator enumerator = ShotMapperPrefabs.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GameObject current = enumerator.Current;
				// Each instance is created at this object's pose and parented to it, and recorded
				// in spawnedObjects for the interface scan further down.
				GameObject obj = Factory.InstantiateGameObject(current, base.transform.position, base.transform.rotation);
				obj.transform.SetParent(base.transform);
				shotMappers.AddRange(obj.transform.InjectResolveType<List<IBasicRecipeShotMapper>>());
				spawnedObjects.Add(obj.transform);
			}
		}
		using (List<GameObject>.Enumerator enumerator = PathGeneratorPrefabs.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GameObject current = enumerator.Current;
				GameObject obj = Factory.InstantiateGameObject(current, base.transform.position, base.transform.rotation);
				obj.transform.SetParent(base.transform);
				pathGenerators.AddRange(obj.transform.InjectResolveType<List<IBasicRecipePathGenerator>>());
				spawnedObjects.Add(obj.transform);
			}
		}
		using (List<GameObject>.Enumerator enumerator = PowerComponentPrefabs.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GameObject current = enumerator.Current;
				// Power components are not read here; whatever they expose is picked up by the
				// spawnedObjects scan below.
				GameObject obj = Factory.InstantiateGameObject(current, base.transform.position, base.transform.rotation);
				obj.transform.SetParent(base.transform);
				spawnedObjects.Add(obj.transform);
			}
		}
		// Without mappers ComputeSolution never maps anything; without path generators a mapped
		// target never gets a path, so neither case yields a firing solution.
		if (shotMappers.Count == 0)
		{
			Debug.LogWarning(string.Format("BRSlugPower '{0}' does not contain any IBasicRecipeShotMappers!", base.name));
		}
		if (pathGenerators.Count == 0)
		{
			Debug.LogWarning(string.Format("BRSlugPower '{0}' does not contain any IBasicRecipePathGenerators!", base.name));
		}
		// Every mapper receives the same pathGenerators list instance.
		AllGuidanceSystems = shotMappers.Select((IBasicRecipeShotMapper o) => new KeyValuePair<IBasicRecipeShotMapper, IList<IBasicRecipePathGenerator>>(o, pathGenerators)).ToList();
		using (List<GameObject>.Enumerator enumerator = SpawnWithShotPrefabs.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GameObject current = enumerator.Current;
				// Each configured prefab gets its own post-processor component on this GameObject,
				// added before the base one.
				BRAttachPrefabPostProcessor bRAttachPrefabPostProcessor = base.gameObject.AddComponent<BRAttachPrefabPostProcessor>();
				bRAttachPrefabPostProcessor.Prefab = current;
				AllShotPostProcessors.Add(bRAttachPrefabPostProcessor);
			}
		}
		// The base shot prefab processor is added unconditionally, after the configured prefabs
		// and before the processors found on children.
		BRAttachPrefabPostProcessor baseShotPostProcessor = base.gameObject.AddComponent<BRAttachPrefabPostProcessor>();
		baseShotPostProcessor.Prefab = Resources.Load<GameObject>("ProgrammerPrefabs/BaseKinematicSpawnableShot");
		AllShotPostProcessors.Add(baseShotPostProcessor);
		using (List<Transform>.Enumerator enumerator2 = spawnedObjects.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				Transform spawned = enumerator2.Current;
				// The filter keeps this component out of its own source lists; its properties read
				// those lists, so including it would make them recurse.
				AllRadiusSources.AddRange(from o in spawned.InjectResolveType<List<IEffectiveRadiusSource>>()
					where o != this
					select o);
				AllSplashDamageSources.AddRange(from o in spawned.InjectResolveType<List<ISplashDamageRadiusSource>>()
					where o != this
					select o);
				AllThicknessSources.AddRange(from o in spawned.InjectResolveType<List<ISplashDamageThicknessSource>>()
					where o != this
					select o);
				AllConditions.AddRange(spawned.InjectResolveType<List<IBasicRecipeTargetCondition>>());
				AllShotPostProcessors.AddRange(spawned.InjectResolveType<List<IBasicRecipeShotPostProcessor>>());
				AllShotResultGenerators.AddRange(spawned.InjectResolveType<List<IBasicRecipeKnockbackGenerator>>());
				AllVisPostProcessors.AddRange(spawned.InjectResolveType<List<IBasicRecipeVisPostProcessor>>());
			}
		}
		// Children are initialized only after every list above has been filled.
		base.gameObject.InitializeChildren();
	}

	public IPointerFiringSolutionVisGenerator VisGenerator
	{
		get
		{
			return this;
		}
	}

	[SwitchBladeInject]
	public ISwitchBladeObjectFactory<IShotTarget, IPathfindingHeuristicCalculator> HeuristicCalculator { get; private set; }

	public IVisualizedPointerFiringSolutionCalculator SpawnVisualizer(VisGeneratorInfo info)
	{
		RadialShotVisualizer result = RadialVisualizerFactory.Create(base.transform, info);
		GameObject gameObject = result.gameObject;
		using (List<IBasicRecipeVisPostProcessor>.Enumerator enumerator = AllVisPostProcessors.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				enumerator.Current.PostProcess(gameObject);
			}
		}
		return result;
	}

	/// <summary>
	/// Returns null when no candidate path cleared its threshold.
	/// </summary>
	public IFiringSolution Calculate(IShotTarget t, IShooter s)
	{
		ShotComputationResult result = ComputeSolution(s, t);
		return TryConstructFiringSolution(s, result);
	}

	public IPointerFiringSolution Calculate(PointerFiringSolutionRequest request, out CalculatedFlightPath? flightPath)
	{
		// Without a screen position nothing is computed and both outputs are null.
		if (request.ScreenPosition.HasValue)
		{
			ShotComputationResult result = ComputeSolution(request.Shooter, null, request);
			if (result.BestMappedShot.HasValue)
			{
				BasicRecipeMappedShot value = result.BestMappedShot.Value;
				if (value.MappedLocation.HasValue)
				{
					BasicRecipeMappedShotLocation location = value.MappedLocation.Value;
					PointerFiringSolution solution = new PointerFiringSolution
					{
						WorldTransform = location.CrosshairLocation
					};
					// The flight path is reported whenever a target and a best path exist, even
					// when the solution is invalid and Solution comes back null.
					if (location.MappedTarget.HasValue && result.BestPath.HasValue)
					{
						flightPath = new CalculatedFlightPath
						{
							Path = CachedBestApproximatedPath.ToArray(),
							Radius = ShotRadius
						};
						solution.Solution = TryConstructFiringSolution(request.Shooter, result);
					}
					else
					{
						flightPath = null;
					}
					return solution;
				}
			}
		}
		flightPath = null;
		return null;
	}

	/// <summary>
	/// Tries mappers until a path clears its threshold, keeping the best mapped shot under a
	/// ranking: any mapped shot beats none, one with a location beats one without, and one with a
	/// target beats a location alone. Each upgrade resets the path score.
	/// </summary>
	private ShotComputationResult ComputeSolution(IShooter shooter, IShotTarget target = null, PointerFiringSolutionRequest? request = null)
	{
		bool foundSolution = false;
		BasicRecipeMappedShot? bestMappedShot = null;
		float bestPointingValue = float.NaN;
		BasicRecipePath? bestPath = null;
		// Mappers are tried from the last to the first, and the loop stops as soon as one yields a
		// solution.
		for (int i = AllGuidanceSystems.Count - 1; i >= 0; i--)
		{
			KeyValuePair<IBasicRecipeShotMapper, IList<IBasicRecipePathGenerator>> keyValuePair = AllGuidanceSystems[i];
			if (foundSolution)
			{
				break;
			}
			IBasicRecipeShotMapper key = keyValuePair.Key;
			// With no target the request is read, so callers must pass one of the two.
			BasicRecipeMappedShot basicRecipeMappedShot = (target != null) ? key.TryMapShotTarget(target, shooter) : key.TryMapRaycast(request.Value);
			if (!bestMappedShot.HasValue)
			{
				bestMappedShot = basicRecipeMappedShot;
				bestPointingValue = float.NaN;
				bestPath = null;
				CachedBestApproximatedPath.Clear();
			}
			if (basicRecipeMappedShot.MappedLocation.HasValue)
			{
				BasicRecipeMappedShotLocation location = basicRecipeMappedShot.MappedLocation.Value;
				BasicRecipeMappedShot bestShot = bestMappedShot.Value;
				if (!bestShot.MappedLocation.HasValue)
				{
					bestMappedShot = basicRecipeMappedShot;
					bestPointingValue = float.NaN;
					bestPath = null;
					CachedBestApproximatedPath.Clear();
				}
				if (location.MappedTarget.HasValue)
				{
					BasicRecipeMappedShotLocation targetLocation = basicRecipeMappedShot.MappedLocation.Value;
					BasicRecipeMappedShotTarget mappedTarget = targetLocation.MappedTarget.Value;
					BasicRecipeMappedShot newBestShot = bestMappedShot.Value;
					BasicRecipeMappedShotLocation bestLocation = newBestShot.MappedLocation.Value;
					if (!bestLocation.MappedTarget.HasValue)
					{
						bestMappedShot = basicRecipeMappedShot;
						bestPointingValue = float.NaN;
						bestPath = null;
						CachedBestApproximatedPath.Clear();
					}
					bool targetIsValid = true;
					using (IEnumerator<IBasicRecipeTargetCondition> enumerator = AllConditions.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							IBasicRecipeTargetCondition condition = enumerator.Current;
							// Every condition must accept the target; the first rejection skips
							// all path generation for this mapper.
							if (!condition.TargetIsValid(basicRecipeMappedShot.ToConfirmedTarget(shooter)))
							{
								targetIsValid = false;
								break;
							}
						}
					}
					if (targetIsValid)
					{
						float pointingValue = 0f;
						foreach (IBasicRecipePathGenerator pathGenerator in keyValuePair.Value)
						{
							if (foundSolution)
							{
								break;
							}
							// A pooled list is claimed per generator and released below, after its
							// points have been copied into the cache.
							List<Vector3> pathPoints = SwitchBladeListPool<Vector3>.Claim();
							float radius = ShotRadius * ShotRadiusFuzzScale;
							BasicRecipePath path;
							if (pathGenerator.TryGetPath(shooter, radius, mappedTarget.TargetPoint, mappedTarget.NormalTowardsTargetPoint, pathPoints, out path))
							{
								// ApproximatePath truncates pathPoints in place, so the copy below
								// ends at the block point.
								pointingValue = ApproximatePath(pathPoints, radius, mappedTarget.FlightDelegate, mappedTarget.FlightDelegateMask);
								// NaN means no path has been scored yet, so the first scored path
								// always becomes best.
								if (float.IsNaN(bestPointingValue) || pointingValue > bestPointingValue)
								{
									bestMappedShot = basicRecipeMappedShot;
									bestPointingValue = pointingValue;
									bestPath = path;
									CachedBestApproximatedPath.Clear();
									CachedBestApproximatedPath.AddRange(pathPoints);
									// The search ends early only past the threshold; with a
									// minimum of 0.8, a score of 0.9 stops the search, while 0.7
									// is kept as best and the search goes on.
									if (pointingValue > path.MinimumUnobstructedPathPercent)
									{
										foundSolution = true;
									}
								}
							}
							SwitchBladeListPool<Vector3>.Release(pathPoints);
						}
					}
				}
			}
		}
		return new ShotComputationResult
		{
			BestMappedShot = bestMappedShot,
			BestPath = bestPath,
			BestApproximation = CachedBestApproximatedPath,
			IsValidSolution = foundSolution
		};
	}

	private FiringSolution TryConstructFiringSolution(IShooter shooter, ShotComputationResult result)
	{
		if (result.IsValidSolution)
		{
			BasicRecipePath path = result.BestPath.Value;
			Vector3? adjustVelocity = null;
			// An adjusted velocity is passed only when the cached path is empty or its last point
			// lies within HorizontalOffsetRadius + 0.2 of the origin; with an offset radius of
			// 0.5, a last point 0.6 away qualifies and one 0.8 away does not.
			if (CachedBestApproximatedPath.Count == 0 || (CachedBestApproximatedPath[CachedBestApproximatedPath.Count - 1] - path.Origin).magnitude <= shooter.HorizontalOffsetRadius + ShotRadius * ShotRadiusFuzzScale)
			{
				adjustVelocity = path.InitialVelocity;
			}
			BasicRecipeMappedShot bestShot = result.BestMappedShot.Value;
			BasicRecipeMappedShotLocation bestLocation = bestShot.MappedLocation.Value;
			BasicRecipeMappedShotTarget mappedTarget = bestLocation.MappedTarget.Value;
			bool ignorePlayers = mappedTarget.ShotShouldIgnorePlayers;
			// The FireInstructions are left default here; Execute swaps in the real ones through
			// ChangeInstructions.
			CustomizableKinematicShotInfo info = new CustomizableKinematicShotInfo(path.Origin, ShotRadius, path.InitialVelocity, adjustVelocity, path.UseGravity, ignorePlayers, path.MaxShotDuration, default(FireInstructions));
			return new FiringSolution
			{
				CachedInfo = info,
				ShotFactory = ShotFactory,
				Parent = this
			};
		}
		return null;
	}

	/// <summary>
	/// Returns the fraction of the polyline's length a sphere of the given radius travels before
	/// the first collider that flightDelegate says blocks. It also truncates points so that the
	/// last point is where the sphere stops.
	/// </summary>
	private float ApproximatePath(List<Vector3> points, float radius, BasicRecipeMappedShotTarget.ShouldBlockShot flightDelegate, int mask)
	{
		if (points.Count == 0)
		{
			// An empty path counts as fully clear.
			return 1f;
		}
		float totalLength = 0f;
		for (int i = points.Count - 2; i >= 0; i--)
		{
			totalLength += (points[i] - points[i + 1]).magnitude;
		}
		// Sphere casts do not report colliders already overlapping the sphere at the ray's origin,
		// so the first point is tested separately with an overlap check.
		if (Physics.CheckSphere(points[0], radius, mask))
		{
			Collider[] overlaps = Physics.OverlapSphere(points[0], radius, mask);
			foreach (Collider overlap in overlaps)
			{
				if (flightDelegate(overlap))
				{
					if (points.Count > 1)
					{
						// Blocked at the start: only the first point is kept and the score is 0.
						points.RemoveRange(1, points.Count - 1);
					}
					return 0f;
				}
			}
		}
		bool blocked = false;
		float travelledLength = 0f;
		for (int i = 1; !blocked && i < points.Count; i++)
		{
			Vector3 point = points[i];
			Vector3 previousPoint = points[i - 1];
			Ray ray = new Ray(previousPoint, (point - previousPoint).normalized);
			// SphereCast only tests for any hit; SphereCastAll then lists hits, sorted by distance
			// so the nearest blocking collider wins, and colliders flightDelegate rejects are
			// passed over.
			if (Physics.SphereCast(ray, radius, (points[i] - points[i - 1]).magnitude, mask))
			{
				RaycastHit[] hits = Physics.SphereCastAll(ray, radius, (points[i] - points[i - 1]).magnitude, mask);
				foreach (RaycastHit raycastHit in hits.OrderBy(h => h.distance))
				{
					if (flightDelegate(raycastHit.collider))
					{
						// The segment's end moves to the hit distance and all later points are
						// dropped, which also ends the loop.
						point = ray.GetPoint(raycastHit.distance);
						points[i] = point;
						if (i < points.Count - 1)
						{
							points.RemoveRange(i + 1, points.Count - 1 - i);
						}
						blocked = true;
						break;
					}
				}
			}
			// Draws each travelled segment in red for 0.1 seconds as a debug aid.
			Debug.DrawLine(point, previousPoint, Color.red, 0.1f, false);
			travelledLength += (point - previousPoint).magnitude;
			previousPoint = point;
		}
		// Segments of 3, 4 and 5 give a total of 12; a block 2 units into the second segment gives
		// 3 + 2 = 5, so the score is 5 / 12 ≈ 0.42.
		return travelledLength / totalLength;
	}
}
