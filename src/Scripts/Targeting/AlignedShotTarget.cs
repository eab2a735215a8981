/*
 * Registers this object's injected shot target and alignment with the combat state as a provider,
 * exposing them through explicit interface properties. Each registration returns a Deferred that
 * is held in Dead. Disabling the object resolves that Deferred and clears the field, and enabling
 * the object again registers it anew.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.AnimParameters;
using DALRARA.SwitchBlade.Util.Promise;

/// <summary>
/// Provides a IShotTarget and registers it with the current CombatState as a IAlignedShotTargetProvider
/// </summary>
public class AlignedShotTarget : SwitchBladeInitializableBehaviour, IAlignedShotTargetProvider
{
    [SwitchBladeInject]
    IShotTarget Target;
    [SwitchBladeInject]
    private CombatState State;
    [SwitchBladeInject]
    private IActorAlignment Alignment;

    IShotTarget IAlignedShotTargetProvider.Target
    {
        get
        {
            return Target;
        }
    }

    IActorAlignment IAlignedShotTargetProvider.Alignment
    {
        get
        {
            return Alignment;
        }
    }


    protected override void Initialized()
    {
        this.InjectFields();
        Dead = State.RegisterShotTargetProvider(this);
    }

    protected override void InitializedThenEnabled()
    {
        Dead = State.RegisterShotTargetProvider(this);
    }

    void OnDisable()
    {
        if (Dead != null)
        {
            // Clearing the field after resolving it means a later disable does not resolve the
            // same Deferred a second time.
            Dead.Resolve();
            Dead = null;
        }
    }

    private Deferred Dead;


}
