/*
 * Arms a one-shot kick for the current round. ActivatePendingKick stores a new Deferred in
 * KickDeferred, queues a QueuedKick with the combat state, and finishes the returned lens once
 * that Deferred settles. The kick fires when the queue calls BeginParticipating, or earlier when
 * this body touches a collider that resolves to a PhysicsRig. TriggerKick spawns a mass-scaled
 * kick and resolves the Deferred, so whichever path comes first fires and the other finds it no
 * longer pending. Gameplay destruction resolves the Deferred without kicking.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;

/// <summary>
/// Class used to define the dash in terms of the PhysicsRig used to dash before the dash is complete.
/// </summary>
public class DashModule : SwitchBladeInitializableBehaviour
{
    [SwitchBladeInject]
    private PhysicsRig Rig;

    [SwitchBladeInject]
    private ISwitchBladeObjectFactory<SpawnableKick.SpawnableKickConfig, SpawnableKick> KickFactory;

    [SwitchBladeInject]
    private CombatState State;
    
    [SwitchBladeInject]
    private CombatConstants Constants;

    private Deferred KickDeferred;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    void OnGameplayDestroy()
    {
        DeactivatePendingKick();
    }

    public void ActivatePendingKick()
    {
        // Settles any earlier kick first, so at most one kick is pending.
        DeactivatePendingKick();

        var kick = KickDeferred = new Deferred();
        KickDeferred.DebugObject = "Dash Module Pending Kick";
        var lens = State.QueueInterstitialActionForCurrentRound(new QueuedKick{ TriggerKick = TriggerKick, Deferred = KickDeferred});
        // Always finishes the lens on resolve or reject, so the queued step ends whether the kick
        // fired or was cancelled.
        kick.Always(lens.Finish);
    }

    public void DeactivatePendingKick()
    {
        if (KickDeferred != null)
        {
            if (KickDeferred.IsPending())
            {
                KickDeferred.Resolve();
            }
            KickDeferred = null;
        }
    }

    void OnCollisionEnter(Collision col)
    {
        ProcessCollision(col);
    }

    void OnCollisionStay(Collision col)
    {
        ProcessCollision(col);
    }

    private void ProcessCollision(Collision col)
    {
        if (KickDeferred != null && KickDeferred.IsPending())
        {
            var physicsRig = col.collider.InjectResolveType<PhysicsRig>(true);
            if (physicsRig != null)
            {
                physicsRig.KinematicsModule.TeleportTo(physicsRig.transform.position);
                TriggerKick();
            }
        }
    }

    private class QueuedKick : ISequencedParticipant
    {
        public Deferred Deferred;
        public System.Action TriggerKick;

        public void BeginParticipating()
        {
            // Skips the kick if a collision already fired it or it was deactivated.
            if (Deferred.IsPending())
            {
                TriggerKick();
            }
        }
    }

    public void TriggerKick()
    {
        // The mass curve scales the base impulse; for example, a curve value of 2 doubles
        // BaseKickImpulse.
        var scaleFactor = Constants.ForceScalingByCharacterMass.Evaluate(Rig.PhysicalHPModuleInfo.BaseMassSquared);
        KickFactory.Create(new SpawnableKick.SpawnableKickConfig(Rig, Constants.KickRadius, Constants.BaseKickImpulse*scaleFactor));
        DeactivatePendingKick();
    }
}
