/*
 * Deals Damage to the dispatched target. When a knockback override and a physical HP module are
 * both present, the shot direction is flattened and applied as an impulse. In any other case,
 * including a zero shot direction, the plain HPModule takes the damage.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

/// <summary>
///     Class that deals damage to the collider that triggers.
/// </summary>
public class DamagePlayerOnAction : SwitchBladeInitializableBehaviour, IActionResponder
{
    public int Damage = 2;
    public float Impulse = 5f;
    public float verticalImpulse;

    [SwitchBladeInjectOptional]
    private IShotKnockbackOverride Instructions;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public void DispatchEvent(ISwitchBladeWrapper c)
    {
        Initialize();
        var physicalHP = c.Resolve<IPhysicalHPModule>(true);
        if (physicalHP != null && Instructions != null)
        {
            var forceResult = Instructions.CalculateInstructions(c);
            var dmgDir = forceResult.ShotDirection;
            // For example, ShotDirection (3,4,0) becomes (3,0,0) and then (1,0,0), so the force is
            // (Impulse, verticalImpulse, 0). A purely vertical shot still passes the magnitude
            // check below but normalizes to zero, leaving only the upward push.
            dmgDir.y = 0;
            dmgDir.Normalize();
            if (forceResult.ShotDirection.magnitude > 0)
            {
                physicalHP.DoDamage(Damage, dmgDir * Impulse + Vector3.up * verticalImpulse);
                return;
            }
        }

        var hp = c.Resolve<HPModule>();
        if (hp != null)
        {
            hp.DoDamage(Damage);
        }
    }
}
