using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Lenses;
using UnityEngine;

// Moves a rigidbody by forces. Raw changes act on the body as they are; adjusted ones are dropped while a
// lock-forces lens is held, during which the body is kinematic and moved by the lens holder.
public class KinematicsModule : SwitchBladeInitializableBehaviour, IKnockbackTarget
{
    private Rigidbody Body;
    private LensManager<Lens> LockForcesLenses = new LensManager<Lens>();

    protected override void Initialized()
    {
        Body = GetComponent<Rigidbody>();
        LockForcesLenses.OnLensesChanged += () =>
        {
            bool locked = LockForcesLenses.Lenses.Count > 0;
            if (locked && !Body.isKinematic)
            {
                Body.velocity = Vector3.zero;
            }
            Body.isKinematic = locked;
        };
    }

    public Vector3 Position
    {
        get { return transform.position; }
    }

    public Vector3 RawVelocity
    {
        get { Initialize(); return Body.velocity; }
    }

    public bool IsPhysicallyActive
    {
        get { Initialize(); return !Body.isKinematic && 0.5f * Body.velocity.sqrMagnitude >= Physics.sleepThreshold; }
    }

    public ILens RequestLockForcesLens()
    {
        Initialize();
        return LockForcesLenses.CreateLens();
    }

    public void TeleportTo(Vector3 position)
    {
        Initialize();
        Body.position = position;
        Body.velocity = Vector3.zero;
    }

    public void ApplyRawVelocityChange(Vector3 velocityChange)
    {
        Initialize();
        Body.AddForce(velocityChange, ForceMode.VelocityChange);
    }

    public void ApplyAdjustedVelocityChange(Vector3 velocityChange)
    {
        ApplyAdjusted(velocityChange, ForceMode.VelocityChange);
    }

    public void ApplyAdjustedImpulse(Vector3 impulse)
    {
        ApplyAdjusted(impulse, ForceMode.Impulse);
    }

    public void ApplyAdjustedForce(Vector3 force)
    {
        ApplyAdjusted(force, ForceMode.Force);
    }

    public void ApplyAdjustedAcceleration(Vector3 acceleration)
    {
        ApplyAdjusted(acceleration, ForceMode.Acceleration);
    }

    public void CounterAccelerationDueToGravity()
    {
        Initialize();
        if (Body.useGravity)
        {
            ApplyAdjustedAcceleration(-Physics.gravity);
        }
    }

    // Pulls the body towards the given velocity with at most the given force, without overshooting it.
    public void ApplyAdjustedForceTowardsRawVelocity(float force, Vector3 velocity)
    {
        Initialize();
        var change = velocity - Body.velocity;
        var needed = change.magnitude * Body.mass / Time.fixedDeltaTime;
        ApplyAdjustedForce(change.normalized * Mathf.Min(force, needed));
    }

    private void ApplyAdjusted(Vector3 value, ForceMode mode)
    {
        Initialize();
        if (LockForcesLenses.Lenses.Count == 0)
        {
            Body.AddForce(value, mode);
        }
    }
}
