/*
 * Turns a target or a screen pointer into a shot. A target within the optional horizontal
 * MaxRadius is passed to the injected angle-power calculator. The resulting direction and power
 * are wrapped in a FiringSolutionImpl, whose Execute spawns a copy of Shot through the injected
 * factory. For pointer requests, a ray from the main camera finds a ground point, the TargetGround
 * helper added at Start resolves targets there, and its callback fills in the solution and the
 * clicked position. Visualizers are resolved by injection rather than built here.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using FullInspector;
using UnityEngine;

public class AnglePowerFiringSolution
{
    public Vector3 Direction;
    public float Power;
}

public class AnglePowerShotGenerator : BaseBehavior, IEffectiveRadiusSource, IPointerFiringSolutionVisGenerator, IPointerFiringSolutionCalculator, IPointerFlightPathCalculator, ISpecifiedFiringSolutionCalculator, ISpecifiedFiringSolutionVisGenerator
{
    public SpawnableShot Shot;

    public float MaxRadius;

    public IAnglePowerFiringSolutionCalculator Calculator;

    private TargetGround TargetingHelper;

    [SwitchBladeInject]
    private SimplePrefabFactory Factory;

    IVisualizedPointerFiringSolutionCalculator IPointerFiringSolutionVisGenerator.SpawnVisualizer(VisGeneratorInfo info)
    {
        return this.InjectResolveType<IVisualizedPointerFiringSolutionCalculator>();
    }

    IVisualizedSpecifiedFiringSolutionCalculator ISpecifiedFiringSolutionVisGenerator.SpawnVisualizer(VisGeneratorInfo info)
    {
        return this.InjectResolveType<IVisualizedSpecifiedFiringSolutionCalculator>();
    }

    /// <summary>
    /// A MaxRadius of zero or less means unlimited range and is reported as null.
    /// </summary>
    public float? EffectiveRadius
    {
        get
        {
            if(MaxRadius > 0)
            {
                return MaxRadius;
            }
            return null;
        }
    }

    private void Start()
    {
        this.InjectFields();
        // Pointer requests rely on the TargetGround added here, so they need Start to have run
        // first.
        TargetingHelper = gameObject.AddComponent<TargetGround>();
    }

    class FiringSolutionImpl : IFiringSolution
    {
        public AnglePowerShotGenerator Parent;
        public AnglePowerFiringSolution FiringSolution;
        public IShooter Shooter;
        public void Execute(FireInstructions instructions)
        {
            // Spawning happens only when the solution is executed; calculating the solution fires
            // nothing.
            Parent.Shot.SpawnCopy(Parent.Factory, FiringSolution.Direction, FiringSolution.Power, Shooter);
        }
    }

    FiringSolutionImpl GenerateBaseSolution(IShotTarget target, IShooter shooter)
    {
        // Range is measured horizontally with y dropped: with MaxRadius 10, an offset of (6, 20,
        // 8) measures 10 and is still in range, because only distances greater than MaxRadius
        // fail.
        var offsetFromShot = shooter.ShotOrigin - target.TargetCollider.transform.position;
        offsetFromShot.y = 0;
        if (MaxRadius > 0 && offsetFromShot.magnitude > MaxRadius)
        {
            return null;
        }

        var solution = Calculator.CalculateSolution(new AnglePowerFiringSolutionRequest{
            Origin = shooter.ShotOrigin,
            Targets = new List<IShotTarget>{ target }
        });

        // A null result from the calculator and an out-of-range target both give callers null.
        if(solution != null)
        {
            var solutionImpl = new FiringSolutionImpl();
            solutionImpl.Parent = this;
            solutionImpl.FiringSolution = solution;
            solutionImpl.Shooter = shooter;

            return solutionImpl;
        }

        // No solution found
        return null;
    }

    class PointerFiringSolution : IPointerFiringSolution
    {
        public IFiringSolution Solution { get; set; }
        public PointerWorldTransform? WorldTransform { get; set; }
    }

    public IFiringSolution Calculate(IShotTarget target, IShooter shooter)
    {
        return GenerateBaseSolution(target, shooter);
    }

    public IPointerFiringSolution Calculate(PointerFiringSolutionRequest request, out CalculatedFlightPath? flightPath)
    {
        // This overload never produces a flight path.
        flightPath = null;
        return Calculate(request);
    }

    public IPointerFiringSolution Calculate(PointerFiringSolutionRequest request)
    {
        PointerFiringSolution result = new PointerFiringSolution();

        if (request.ScreenPosition != null)
        {
            RaycastHit hit;
            var terrainLayerMask = 1;
            var ray = Camera.main.ScreenPointToRay(request.ScreenPosition.Value);
            // Mask 1 limits the ray to layer 0, with unlimited distance.
            if (Physics.Raycast(ray, out hit, float.MaxValue, terrainLayerMask))
            {
                // Get targets on ground
                TargetingHelper.CreateRequest(hit.point, (target) =>
                {
                    var solution = GenerateBaseSolution(target, request.Shooter);
                    result.Solution = solution;

                    // provide a way for a viz system to track where we clicked
                    result.WorldTransform = new PointerWorldTransform {
                        Position = hit.point, 
                        NormalTowardsSurface = hit.normal
                    };
                });
            }
        }

        // The result is filled only through the callback; with no screen position or no ground
        // hit, both Solution and WorldTransform stay null.
        return result;
    }
}
