/*
 * Installs the bindings for one combat actor's sub-container. Most of them resolve from property
 * sources or components on the same object or a parent. Alignment depends on whether a
 * FriendlyCharacter resolves: friendly actors get a fresh friendly alignment, and others take
 * theirs from a parent. The nested delegate adapts a physics rig, plus an optional friendly
 * character, to the renderer delegate interface.
 */
using System;
using DALRARA.SwitchBlade;
using UnityEngine;
using Zenject;

public class CombatActorZenjectInstaller : Installer
{
    public override void InstallBindings()
    {
        Container.Bind<CombatActor>().ToPropertyInParent<CombatActor>();
        Container.Bind<ICurrentTeamStateSource>().ToPropertyInSameObject<ICurrentTeamStateSource>();
        // These two alignment bindings have opposite conditions, so exactly one of them applies,
        // depending on whether FriendlyCharacter can be resolved here.
        Container.Bind<IActorAlignment>()
            .ToSingleMethod(c => new MutableActorAlignment { IsOnFriendlyTeam = true })
            .WhenContainerCanResolve<FriendlyCharacter>();
        Container.Bind<IActorAlignment>().ToPropertyInParent<IActorAlignment>()
            .WhenContainerCantResolve<FriendlyCharacter>();
        Container.Bind<SpineCharacter>().ToPropertyInParent<SpineCharacter>();
        Container.Bind<PhysicsRig>().ToComponentInParent<PhysicsRig>();
        Container.Bind<IShotResultDelegate>().ToPropertyInSameObject<IShotResultDelegate>();
        // Transient binding, so each resolve produces a new delegate around the rig.
        Container.Bind<IPlayerRendererDelegate>().ToTransient<HumanPlayerRendererDelegate>();
        Container.BindSwitchBladeObjectFactory<Transform, PlayerRenderer>().ToSingle<PlayerRenderer.Factory>();
        Container.Bind<IPhysicalHPModuleInfo>().ToPropertyInSameObject<IPhysicalHPModuleInfo>();
        Container.Bind<EnemyClassInfo>().ToPropertyInSameObject<EnemyClassInfo>();
        Container.Bind<ICharacterTracker>().ToPropertyInParent<ICharacterTracker>();
    }

    /// <summary>
    /// Events forward straight to the rig, so subscribers are attached to the rig itself.
    /// Unsubscribing needs the same handler instance.
    /// </summary>
    private class HumanPlayerRendererDelegate : IPlayerRendererDelegate
    {
        private readonly FriendlyCharacter Character;
        private readonly PhysicsRig Rig;

        /// <summary>
        /// The character is optional; when it is absent, the aim and drag properties return null.
        /// </summary>
        public HumanPlayerRendererDelegate(PhysicsRig r, [SwitchBladeInjectOptional] FriendlyCharacter c = null)
        {
            Rig = r;
            Character = c;
        }

        public event Action<ShotResult> OnFire
        {
            add { Rig.OnFire += value; }
            remove { Rig.OnFire -= value; }
        }

        public event Action<DamageResult> OnDamaged
        {
            add { Rig.OnDamaged += value; }
            remove { Rig.OnDamaged -= value; }
        }

        public event Action<DashConfiguration> OnDash
        {
            add { Rig.OnDash += value; }
            remove { Rig.OnDash -= value; }
        }

        public bool IsIdle
        {
            // Idle means the rig's kinematics module is not physically active.
            get { return !Rig.KinematicsModule.IsPhysicallyActive; }
        }

        public AimResult? AimingShotDirection
        {
            get { return Character != null ? Character.CurrentAim : null; }
        }

        public AimResult? ChargingDashDirection
        {
            get { return Character != null ? Character.CurrentDrag : null; }
        }

        public Vector3 CurrentCharacterVelocity
        {
            get { return Rig.CurrentVelocity; }
        }

        public DALRARA.SwitchBlade.Util.Promise.IPromise<PlayerDeathOutcome> FinishedDestructionPromise
        {
            get { return Rig.FinishedDeathPromise; }
        }

        public DALRARA.SwitchBlade.Util.Promise.IPromise BeginDestructionPromise
        {
            get { return Rig.BegunDeathPromise; }
        }
    }
}
