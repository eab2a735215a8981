/*
 * Draws the injected flight path as a line that tapers from zero width and ends in a sphere. Each
 * frame it also sets the PathExists and ShotIsValid animator bools. For a valid path, LateUpdate
 * walks back from the end and cuts the line where the length measured back from the end, starting
 * at the path radius, reaches MinSphereRadius. An invalid path is drawn full length, ending as
 * wide as the sphere.
 */
using System.Linq;
using UnityEngine;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.AnimParameters;
using DALRARA.SwitchBlade.Util;

public class FlightPathVisualizer : SwitchBladeInitializableBehaviour {
    public QuickLine Line;
    public GameObject Sphere;

    [LimitAnimParameter(LimitAnimParameterType.Bool)]
    public AnimParameterSelector ShotIsValid;
    [LimitAnimParameter(LimitAnimParameterType.Bool)]
    public AnimParameterSelector PathExists;

    IFlightPathSource FlightPath;
    
    QuickLineWidthFilter WidthScaleFilter;
    ArrayQuickLineSampler Sampler = new ArrayQuickLineSampler();

    public float MinSphereRadius = .5f;
    public float ValidLineWidth = 1;

    protected override void Initialized()
    {
        WidthScaleFilter = new QuickLineWidthFilter(Sampler);
        FlightPath = this.InjectResolveType<IFlightPathSource>();
        // Both updates run at once, so the visuals are correct on the first frame rather than one
        // frame late.
        Update();
        LateUpdate();
    }

    void Update()
    {
        if (FlightPath.Path != null && FlightPath.Path.Value.Path.Length > 0)
        {
            PathExists.ApplyBool(true);
        }
        else
        {
            PathExists.ApplyBool(false);
        }
        ShotIsValid.ApplyBool(this.FlightPath.PathIsValid);
    }

    void LateUpdate()
    {
        if (FlightPath.Path != null && FlightPath.Path.Value.Path.Length > 0)
        {
            var path = this.FlightPath.Path.Value;
            var points = path.Path;
            var radius = path.Radius;

            //Find the last point on the line, and how big it should be.
            var hitPoint = points[points.Length - 1];
            var trueLinePointCount = points.Length;

            // Example: radius 0.4 gives a sphere scale of 0.8; radius 0.1 is raised to
            // MinSphereRadius, 0.5.
            var sphereRadius = Mathf.Max(MinSphereRadius, radius * 2);
            var lineWidth = ValidLineWidth;

            // For an invalid path the line's end width matches the sphere, so the line runs into
            // it.
            if(!FlightPath.PathIsValid) lineWidth = sphereRadius;

            if (FlightPath.PathIsValid)
            {
                var distanceSoFar = radius;
                for (var i = points.Length - 1; i >= 1; i--)
                {
                    var segment = points[i] - points[i - 1];
                    hitPoint = points[i];
                    trueLinePointCount = i + 1;
                    // Example: radius 0.1, MinSphereRadius 0.5 and a last segment 2 long give
                    // InverseLerp 0.2, so the cut is 20% of the way back from the end. If every
                    // segment is too short, the loop ends with the line stopping at points[1].
                    if (segment.magnitude + distanceSoFar >= MinSphereRadius)
                    {
                        hitPoint = Vector3.Lerp(points[i], points[i - 1], Mathf.InverseLerp(distanceSoFar, distanceSoFar + segment.magnitude, MinSphereRadius));
                        break;
                    }
                    else
                    {
                        distanceSoFar += segment.magnitude;
                    }
                }
            }
            
            //Update the line
            if (Line != null)
            {
                // Clearing first drops points left over from a longer path on an earlier frame.
                Sampler.Clear();

                // The cut end point goes in the last used index, then earlier points are copied in
                // backwards.
                Sampler.SetPoint(trueLinePointCount - 1, hitPoint, 1);

                for (var i = trueLinePointCount - 2; i >= 0; i--)
                {
                    Sampler.SetPoint(i, FlightPath.Path.Value.Path[i], 1);
                }

                WidthScaleFilter.StartWidth = 0;
                WidthScaleFilter.EndWidth = lineWidth;

                Line.Refresh(WidthScaleFilter);
            }

            //Update the sphere
            Sphere.transform.localScale = new Vector3(sphereRadius, sphereRadius, sphereRadius);
            // The sphere sits on the uncut final point, not on hitPoint.
            Sphere.transform.position = points[FlightPath.Path.Value.Path.Length - 1];
        }
    }
}
