/*
 * Finds a horizontal firing direction that reaches a target either directly or after bouncing off
 * walls. It sweeps sphere casts through a full circle of evenly spaced angles and follows each one
 * through up to NumBounces reflections. CreateFiringSolution wraps a ground point as a temporary
 * target through TargetGround and runs CalculateSolution synchronously inside that callback. Among
 * the directions that reach a target, the one with the most bounces wins, and ties go to the
 * shortest distance travelled. The result is null when there are no targets or no direction
 * reaches one.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using System.Linq;
using UnityEngine;
using Zenject;

public class RicochetFiringSolution : SwitchBladeInitializableBehaviour, IAnglePowerFiringSolutionCalculator
{
    public bool OnlySolveOnHits = false;

    [Inject]
    private IShotRadiusSource Radius;
    /// <summary>
    /// Sets the angular resolution: 360 casts give 1-degree steps.
    /// </summary>
    public int NumCasts = 360;
    public int NumBounces = 2;
    [Range(0, 1)]
    public int Power = 1;

    private TargetGround TargetGround;

    protected override void Initialized()
    {
        this.InjectFields();
        // Added here, so CreateFiringSolution depends on this behaviour having been initialized.
        TargetGround = gameObject.AddComponent<TargetGround>();
    }

    public AnglePowerFiringSolution CreateFiringSolution(RaycastHit hit, Vector3 origin)
    {
        AnglePowerFiringSolution sol = null;
        // TargetGround.CreateRequest invokes the callback before it returns, so sol holds the
        // result, or null, by the time it is returned.
        TargetGround.CreateRequest(hit.point, (IShotTarget target) =>
        {
            var request = new AnglePowerFiringSolutionRequest();
            request.Origin = origin;
            request.Targets = new System.Collections.Generic.List<IShotTarget>();
            request.Targets.Add(target);
            sol = CalculateSolution(request);
        });
        return sol;
    }

    public AnglePowerFiringSolution CalculateSolution(AnglePowerFiringSolutionRequest info)
    {
        Initialize();
        if (info.Targets.Count > 0)
        {
            Vector3 origin = info.Origin;
            float rad = Radius.Radius;
            // The casts hit the Player layer and layer 0, so both targets and walls can stop them.
            int layerMask = LayerMask.GetMask("Player") | 1;

            var hits = new System.Collections.Generic.List<Hit>();
            for (int i = 0; i < NumCasts; i++)
            {
                // Example: with NumCasts 360, i = 90 gives 90 degrees.
                float offsetAngle = (float)i / (float)NumCasts * 360;
                // Holds a start point and a direction-times-distance vector for each segment, so a
                // shot with 2 bounces needs 6 entries.
                Vector3[] debugRays = new Vector3[(NumBounces + 1) * 2];
                float dist = 0;

                var direction = Quaternion.Euler(0, offsetAngle, 0) * Vector3.forward;
                var currentDirection = direction;
                var currentPlace = origin;
                for (int bounce = 0; bounce <= NumBounces; bounce++)
                {
                    RaycastHit hit;
                    // Side casts 5 degrees to each side of the travel direction, used below to
                    // check that a surface is flat enough to bounce off.
                    var leftward = Quaternion.Euler(0, -5, 0) * currentDirection;
                    var rightward = Quaternion.Euler(0, 5, 0) * currentDirection;
                    if (Physics.SphereCast(currentPlace, rad, currentDirection, out hit, 100, layerMask))
                    {
                        dist += hit.distance;
                        debugRays[bounce * 2] = currentPlace;
                        debugRays[bounce * 2 + 1] = currentDirection * hit.distance;
                        // Matches a target by collider identity with whatever the sphere touched.
                        var target = info.Targets.FirstOrDefault(o => o.TargetCollider == hit.collider);
                        if (target != null)
                        {
                            RaycastHit trueHit;
                            // The sphere can graze a target that the centre line misses; only a
                            // centre ray that also reaches the target counts as a hit. Either way,
                            // this direction stops here.
                            if(Physics.Raycast(currentPlace, currentDirection, out trueHit, 100, layerMask) && trueHit.collider == target.TargetCollider)
                            {
                                float dotProduct = Vector3.Dot(currentDirection, (target.TargetCollider.transform.position - hit.point).normalized);
                                hits.Add(new Hit
                                {
                                    Direction = direction,
                                    Dot = dotProduct,
                                    Bounces = bounce,
                                    DebugRays = debugRays.ToArray(),
                                    Distance = dist
                                });
                            }
                            break;
                        }
                        else if (Physics.SphereCast(currentPlace, rad, leftward, out RaycastHit leftHit, 100, layerMask) &&
                            Physics.SphereCast(currentPlace, rad, rightward, out RaycastHit rightHit, 100, layerMask) &&
                            leftHit.collider == hit.collider &&
                            rightHit.collider == hit.collider &&
                            Vector3.Dot(leftHit.normal, hit.normal) > 0.9f &&
                            Vector3.Dot(rightHit.normal, hit.normal) > 0.9f)
                        {
                            // Stops short by the collider's contact offset, so the next cast does
                            // not start inside the wall.
                            currentPlace = currentPlace + currentDirection * (hit.distance - hit.collider.contactOffset);
                            currentDirection = Vector3.Reflect(currentDirection, hit.normal);
                            // Zeroing y keeps the reflected path horizontal.
                            currentDirection.y = 0;
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            if (hits.Count > 0)
            {
                // Sorts by bounces, most first, then by distance, shortest first. Example: (0
                // bounces, 4 m) and (2 bounces, 12 m) put the 2-bounce hit first.
                hits.Sort((Hit o1, Hit o2) => {
                    int byBounces = o2.Bounces.CompareTo(o1.Bounces);

                    if (byBounces == 0)
                    {
                        return o1.Distance.CompareTo(o2.Distance);
                    }

                    return byBounces;
                });
                for (int j = 0; j <= hits[0].Bounces; j++)
                {
                    // Draws the winning path in red for 5 seconds, one ray per segment.
                    Debug.DrawRay(hits[0].DebugRays[j * 2], hits[0].DebugRays[j * 2 + 1], Color.red, 5);
                }
                return new AnglePowerFiringSolution
                {
                    Direction = hits[0].Direction,
                    Power = Power
                };
            }
        }
        return null;
    }

    /// <summary>
    /// One successful direction. Direction is the initial launch direction, not the final leg of
    /// the path.
    /// </summary>
    struct Hit
    {
        public Vector3 Direction;
        public float Dot;
        public int Bounces;
        public float Distance;
        public Vector3[] DebugRays;
    }
}
