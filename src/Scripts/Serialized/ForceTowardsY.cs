/*
 * Each physics step nudges the rigidbody's vertical velocity toward a target speed that heads for
 * TowardsY.
 */
using UnityEngine;

[RequireComponent(typeof (Rigidbody))]
public class ForceTowardsY : MonoBehaviour
{
    public AnimationCurve Velocity = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    public float MaxDistance = 5f;
    public float MaxVelocityTowards = 3f;
    public float Acceleration = 1f;
    public float TowardsY;
    private Rigidbody Body;

    private void Start()
    {
        Body = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        var toTowards = TowardsY - Body.position.y;
        // Target speed comes from the curve over distance normalised by MaxDistance, and distances
        // beyond it clamp to 1. With the defaults, being 2.5 units below the target gives 0.5 × 3
        // = 1.5 upward.
        var velocityPerSecond = Velocity.Evaluate(Mathf.InverseLerp(0f, MaxDistance, Mathf.Abs(toTowards)))*
                                MaxVelocityTowards*Mathf.Sign(toTowards);
        var correctiveVelocity = velocityPerSecond - Body.velocity.y;
        // The change per step is capped at Acceleration × deltaTime. With the defaults and a 0.02
        // s step, at most 0.02 is applied.
        var truncatedCorrectiveVelocity = Mathf.Clamp(correctiveVelocity, -Acceleration*Time.deltaTime,
            Acceleration*Time.deltaTime);
        var force = new Vector3(0f, truncatedCorrectiveVelocity, 0f);
        Body.AddForce(force, ForceMode.VelocityChange);
    }
}
