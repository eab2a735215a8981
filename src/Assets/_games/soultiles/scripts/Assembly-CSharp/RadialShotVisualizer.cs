/*
 * An aiming visualizer that asks an injected flight-path calculator for a firing solution on each
 * UpdateVisualization call and stores the result. Its UI properties read only that stored state:
 * the shooter origin, the path, and the current solution. They return null whenever the data they
 * need is absent, so consumers must handle null. The nested factory loads the prefab once from
 * Resources and creates parented, initialized instances.
 */
using DALRARA.SwitchBlade;
using Zenject;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;

internal class RadialShotVisualizer : MonoBehaviour, IVisualizedPointerFiringSolutionCalculator, IShooterSource, IFlightPathSource, ISplashDamageUIInfo, ISplashThicknessUIInfo, ITargetReticuleInfo, ITargetUIInfo
{
	[SwitchBladeInject]
	private IPointerFlightPathCalculator Calculator;

	[SwitchBladeInject]
	private IEffectiveRadiusSource RadiusSource;

	[SwitchBladeInjectOptional]
	private ISplashDamageRadiusSource SplashDamageSource;

	[SwitchBladeInjectOptional]
	private ISplashDamageThicknessSource ThicknessSource;

	/// <summary>
	/// Shot origin from the latest request; TargetUIInfo centres its range circle here.
	/// </summary>
	private Vector3 LastPosition;

	private CalculatedFlightPath? LastPath;

	private IShooter LastShooter;

	public IPointerFiringSolution CurrentVisualization
	{
		get;
		private set;
	}

	public IShooter Shooter
	{
		get
		{
			return this.LastShooter;
		}
	}

	public TargetUIInfo? TargetUIInfo
	{
		get
		{
			TargetUIInfo? result;
			// The range circle needs an effective radius. A source reporting null, such as
			// BRLobPathGenerator with MaxRadius 0, shows no circle.
			if (this.CurrentVisualization != null && this.RadiusSource.EffectiveRadius != null)
			{
				TargetUIInfo value = default(TargetUIInfo);
				value.Origin = this.LastPosition;
				value.Radius = this.RadiusSource.EffectiveRadius.Value;
				result = value;
			}
			else
			{
				result = null;
			}
			return result;
		}
	}

	public TargetUIInfo? SplashDamageUIInfo
	{
		get
		{
			TargetUIInfo? result;
			// Splash is drawn only for a valid solution, centred on the aimed world position
			// rather than the shooter.
			if (this.CurrentVisualization != null && this.CurrentVisualization.WorldTransform != null && this.CurrentVisualization.Solution != null && this.SplashDamageSource != null && this.SplashDamageSource.EffectiveSplashRadius != null)
			{
				TargetUIInfo value = default(TargetUIInfo);
				value.Origin = this.CurrentVisualization.WorldTransform.Value.Position;
				value.Radius = this.SplashDamageSource.EffectiveSplashRadius.Value;
				result = value;
			}
			else
			{
				result = null;
			}
			return result;
		}
	}

	public SplashThickness? SplashThickness
	{
		get
		{
			SplashThickness? result;
			if (this.CurrentVisualization == null || this.CurrentVisualization.Solution == null || this.ThicknessSource == null || this.ThicknessSource.EffectiveSplashThickness == null)
			{
				result = null;
			}
			else
			{
				result = new SplashThickness(this.ThicknessSource.EffectiveSplashThickness.Value);
			}
			return result;
		}
	}

	public TargetReticuleInfo? TargetReticuleInfo
	{
		get
		{
			TargetReticuleInfo? result;
			// The reticule appears whenever there is an aim position, even with no solution;
			// IsValidTarget then tells the UI the aim is invalid.
			if (this.CurrentVisualization == null || this.CurrentVisualization.WorldTransform == null)
			{
				result = null;
			}
			else
			{
				TargetReticuleInfo value = default(TargetReticuleInfo);
				value.IsValidTarget = (this.CurrentVisualization.Solution != null);
				value.Position = this.CurrentVisualization.WorldTransform.Value.Position;
				value.NormalTowardsSurface = this.CurrentVisualization.WorldTransform.Value.NormalTowardsSurface;
				result = value;
			}
			return result;
		}
	}

	public CalculatedFlightPath? Path
	{
		get
		{
			return this.LastPath;
		}
	}

	public bool PathIsValid
	{
		get
		{
			// A path only counts as valid if a visualization, a computed path and a solution all
			// exist together.
			return !(this.CurrentVisualization == null) && this.LastPath != null && this.CurrentVisualization.Solution != null;
		}
	}

	private void Start()
	{
		// Resolves dependencies again at Start; the first argument is true only for the two
		// sources marked optional, matching their attributes.
		this.Calculator = this.InjectResolveType<IPointerFlightPathCalculator>(false, null);
		this.RadiusSource = this.InjectResolveType<IEffectiveRadiusSource>(false, null);
		this.SplashDamageSource = this.InjectResolveType<ISplashDamageRadiusSource>(true, null);
		this.ThicknessSource = this.InjectResolveType<ISplashDamageThicknessSource>(true, null);
	}

	public void UpdateVisualization(PointerFiringSolutionRequest request)
	{
		// All stored state is replaced together, so the UI properties read one consistent request.
		this.LastPosition = request.Shooter.ShotOrigin;
		CalculatedFlightPath? path;
		this.CurrentVisualization = this.Calculator.Calculate(request, out path);
		this.LastPath = path;
		this.LastShooter = request.Shooter;
	}

	public void Finish()
	{
		// Tears down the whole visualizer object, not just this component.
		base.gameObject.GameplayDestroy();
	}

	public class StraightRadialPathVisFactory : IFactory<Transform, VisGeneratorInfo, RadialShotVisualizer>, ISwitchBladeObjectFactory<Transform, VisGeneratorInfo, RadialShotVisualizer>
	{
		private SimplePrefabFactory Factory;

		private RadialShotVisualizer Prefab;

		public StraightRadialPathVisFactory(SimplePrefabFactory fac)
		{
			this.Factory = fac;
			// Loaded once per factory instance and reused by every Create call.
			this.Prefab = Resources.Load<RadialShotVisualizer>("ProgrammerPrefabs/RadialShotVisualizer");
		}

		public RadialShotVisualizer Create(Transform parent, VisGeneratorInfo param)
		{
			RadialShotVisualizer radialShotVisualizer = this.Factory.Instantiate(this.Prefab, default(Vector3), default(Quaternion));
			radialShotVisualizer.transform.SetParent(parent);
			// Children are initialized after parenting, so they start under the given parent.
			radialShotVisualizer.gameObject.InitializeChildren();
			return radialShotVisualizer;
		}
	}
}
