/*
 * A short-lived kick centred on its caster. Factory instantiates the prefab at the caster, sets
 * caster, impulse and radius, and then initializes it. Initialization locks the caster's forces
 * and ties the object's lifetime to KickDeferred. Execute, usually reached from TriggerKick,
 * knocks every other rig with an HP module away from the caster, pushes the caster opposite to
 * those directions, and resolves. Finished resolves on Execute or on destroy, and is rejected if
 * the caster's death finishes first; once it settles the object destroys itself.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Lenses;
using DALRARA.SwitchBlade.Util.Promise;
using System;
using UnityEngine;
using Zenject;

public class SpawnableKick : SwitchBladeInitializableBehaviour
{
    public float Radius { get; private set; }
    private CombatConstants Constants;
    private PhysicsRig Caster;
    private float Impulse;
    private ILens LockForces;
    /// <summary>
    /// Settles only once; settling it in any way destroys this GameObject through the Always
    /// handler set in Initialized.
    /// </summary>
    private Deferred KickDeferred = new Deferred();
    public IPromise Finished { get => KickDeferred; }
    public Transform ScaleWithRadius;

    private void OnGameplayDestroy()
    {
        // Resolving here keeps anyone waiting on Finished from staying pending if the kick is
        // destroyed early, and it frees the force lock.
        if (KickDeferred.IsPending()) KickDeferred.Resolve();
        if(LockForces != null)
        {
            LockForces.Finish();
            LockForces = null;
        }
    }

    protected override void Initialized()
    {
        // Reads Caster and Radius, so Factory.Create must set them before initialization.
        Constants = this.InjectResolveType<CombatConstants>(false);
        Caster.FinishedDeathPromise.Always(() =>
        {
            // Rejection happens only if the kick has not already run or been destroyed.
            if (KickDeferred.IsPending()) KickDeferred.Reject(new Exception("Canceled"));
        });
        KickDeferred.Always(() => gameObject.GameplayDestroy());
        // The caster's forces stay locked from here until Execute or destroy.
        LockForces = Caster.KinematicsModule.RequestLockForcesLens();
        if(ScaleWithRadius != null)
        {
            // The visual is scaled to the diameter: a radius of 1.5 gives a scale of 3.
            var scale = Radius * 2;
            ScaleWithRadius.localScale = new Vector3(scale, scale, scale);
        }
    }

    public void Execute()
    {
        // Once the deferred has settled, further calls do nothing, so a repeated animation trigger
        // does not kick twice.
        if (KickDeferred.IsPending())
        {
            Vector3 pos = Caster.KinematicsModule.transform.position;
            Vector3 totalDir = Vector3.zero;
            foreach (var col in Physics.OverlapSphere(pos, Radius))
            {
                var physics = col.InjectResolveType<PhysicsRig>(true);
                // Skips the caster itself and colliders without a PhysicsRig.
                if (physics != null && physics != Caster)
                {
                    var player = col.InjectResolveType<IPhysicalHPModule>(true);
                    if (player != null)
                    {
                        var dir = physics.KinematicsModule.transform.position - pos;
                        dir.y = 0;
                        dir.Normalize();
                        // Adds up the directions opposite to each victim, giving the caster's
                        // recoil direction.
                        totalDir -= dir;
                        // Deals zero damage and applies only a horizontal knockback of Impulse.
                        player.DoDamage(0, dir * Impulse);
                        continue;
                    }
                }
            }
            float mag = Constants.BaseKickKnockbackImpulse;
            // Example: victims due east and due north give (-1, 0, -1), which has length 1.41, is
            // clamped to 1 and is then scaled by BaseKickKnockbackImpulse. With no victims the
            // recoil is zero.
            totalDir = Vector3.ClampMagnitude(totalDir, 1) * mag;
            if (LockForces != null)
            {
                // Releases the force lock before the caster's recoil impulse is applied.
                LockForces.Finish();
                LockForces = null;
            }
            Caster.KinematicsModule.ApplyAdjustedImpulse(totalDir);
            KickDeferred.Resolve();
        }
    }

    public class Factory : IFactory<SpawnableKickConfig, SpawnableKick>, ISwitchBladeObjectFactory<SpawnableKickConfig, SpawnableKick>
    {
        private SimplePrefabFactory PrefabFactory;
        private SpawnableKick Prefab;
        public Factory(SimplePrefabFactory factory)
        {
            PrefabFactory = factory;
            // The prefab is loaded once per factory and reused for every kick.
            Prefab = Resources.Load<SpawnableKick>("ProgrammerPrefabs/SpawnableKick");
        }

        public SpawnableKick Create(SpawnableKickConfig param)
        {
            var kick = PrefabFactory.Instantiate(Prefab, param.Caster.transform.position, Quaternion.identity);
            kick.Caster = param.Caster;
            kick.Impulse = param.Impulse;
            kick.Radius = param.Radius;
            // Runs Initialized only after the fields above are set.
            IInitializableExtensions.InitializeChildren(kick.gameObject);
            return kick;
        }
    }
    public struct SpawnableKickConfig
    {
        public PhysicsRig Caster;
        public float Radius;
        public float Impulse;
        public SpawnableKickConfig(PhysicsRig caster, float radius, float impulse)
        {
            Caster = caster;
            Radius = radius;
            Impulse = impulse;
        }
    }
}
