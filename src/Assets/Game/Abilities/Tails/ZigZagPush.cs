using UnityEngine;
using DALRARA.SwitchBlade;
using System.Linq;

/// <summary>
/// Push enemies towards a zigzaggy-like path.
/// </summary>
public class ZigZagPush : SwitchBladeInitializableBehaviour, IActionResponder
{
    /// <summary>
    /// Damage dealt by this tail.
    /// </summary>
    public int Damage;

    /// <summary>
    /// Colliders that this tail should affects
    /// </summary>
    public LayerMask Mask;

    /// <summary>
    /// The impulse applied on each push.
    /// </summary>
    public float Impulse = 5f;
    /// <summary>
    /// The radius of the invisible circle surrounding the player used to calculate valid targets.
    /// </summary>
    public float EffectRadius = 10f;

    [SwitchBladeInjectOptional]
    IShotKnockbackOverride Instructions;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public void DispatchEvent(ISwitchBladeWrapper c)
    {
        // Fields must be injected before use, so initialization runs here on first dispatch.
        Initialize();

        IPhysicalHPModule hp = c.Resolve<IPhysicalHPModule>(true);
        // Instructions is optional; without it, or without an HP module, nothing happens.
        if (hp != null && Instructions != null)
        {
            // Get the direction.
            Vector3 dir = GetValidTarget(c);

            // Get the knockback instructions.
            ShotKnockbackOverrideInfo instruction = Instructions.CalculateInstructions(c);

            // The instruction only decides whether the hit applies; the push direction comes from
            // GetValidTarget.
            if (instruction.ShotDirection.magnitude > 0)
            {
                // A zero direction normalizes to zero, so a coincident neighbour deals damage with
                // no push.
                hp.DoDamage(Damage, dir.normalized * Impulse);
            }
        }
    }

    /// <summary>
    /// Check for valid target in a circular range surrounding this object.
    /// If none , target is pushed back.
    /// </summary>
    Vector3 GetValidTarget(ISwitchBladeWrapper c)
    {
        // Only colliders on Mask within EffectRadius of this object count as candidates.
        Collider[] cols = Physics.OverlapSphere(this.transform.position, EffectRadius, this.Mask);

        // Get origin of shot.
        Collider origin = this.InjectResolveType<IShotOriginProvider>().Origin.TargetCollider;
        Collider target = c.Resolve<Collider>();

        // Picks the candidate nearest the hit target, ignoring the origin and the target itself.
        Collider foundTarget = cols.Where(col => { return col != origin && col != target; }).OrderBy((col) => { return Vector3.Distance(col.transform.position, target.transform.position); }).FirstOrDefault();

        if (foundTarget != null)
        {
            // Unnormalized; the caller normalizes it, so only the direction matters here.
            return (foundTarget.transform.position - target.transform.position);
        }

        // No other candidate was found, so push the target straight away from the origin.
        return (target.transform.position - origin.transform.position);
    }
}
