using System;
using System.Linq;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Lenses;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;

// The physical body of a combatant. It moves through its KinematicsModule, slides to a halt under its
// friction, holds its hitpoints, takes the knockback of the shots it fires and of the damage it receives,
// and dashes. Friction and bounce lenses multiply its friction and the bounce of its collisions. Its death begins when its hitpoints run out and is finished once the body has come to rest, when the combatant leaves the fight.
public class PhysicsRig : SwitchBladeInitializableBehaviour, IShotResultDelegate, IPhysicsActor,
    IPropertySource<HPModule>, IPropertySource<IPhysicalHPModule>, IPropertySource<IKnockbackTarget>,
    IPropertySource<ILensFactory<FrictionLens>>, IPropertySource<ILensFactory<BounceLens>>
{
    public float Friction = 1f;

    private KinematicsModule Kinematics;
    private Rigidbody Body;
    private Collider Shape;
    private HPModule HP;
    private PhysicalHPModule PhysicalHP;
    private LensManager<FrictionLens, float> FrictionLenses = new LensManager<FrictionLens, float>(1f);
    private LensManager<BounceLens, float> BounceLenses = new LensManager<BounceLens, float>(1f);
    private Deferred DeathBegun = new Deferred();
    private Deferred<PlayerDeathOutcome> DeathFinished = new Deferred<PlayerDeathOutcome>();
    private RoundLens DashLens;
    private bool ImpulsePending;
    private Vector3 VelocityBeforeContacts;

    public event Action<ShotResult> OnFire;
    public event Action<DamageResult> OnDamaged;
    public event Action<DashConfiguration> OnDash;

    public KinematicsModule KinematicsModule
    {
        get { Initialize(); return Kinematics; }
    }

    public IPhysicalHPModuleInfo PhysicalHPModuleInfo { get; private set; }

    public string DebugNameOverride { get; set; }

    public Vector3 CurrentVelocity
    {
        get { return KinematicsModule.RawVelocity; }
    }

    public IPromise BegunDeathPromise
    {
        get { return DeathBegun; }
    }

    public IPromise<PlayerDeathOutcome> FinishedDeathPromise
    {
        get { return DeathFinished; }
    }

    protected override void Initialized()
    {
        Kinematics = GetComponent<KinematicsModule>();
        if (Kinematics == null)
        {
            Kinematics = gameObject.AddComponent<KinematicsModule>();
        }
        Kinematics.Initialize();
        Body = GetComponent<Rigidbody>();
        Shape = GetComponent<Collider>();

        PhysicalHPModuleInfo = this.InjectResolveType<IPhysicalHPModuleInfo>(true);
        HP = new HPModule(PhysicalHPModuleInfo as IHPModuleInfo);
        PhysicalHP = new PhysicalHPModule(HP);
        PhysicalHP.OnDamaged += PhysicalHP_OnDamaged;
        HP.Promise.Done(() => DeathBegun.Resolve());
    }

    private void PhysicalHP_OnDamaged(decimal hits, Vector3 impulse)
    {
        Kinematics.ApplyAdjustedImpulse(impulse);
        ImpulsePending = true;
        if (OnDamaged != null)
        {
            OnDamaged(new DamageResult(impulse));
        }
    }

    public void ApplyShotResult(ShotResult result)
    {
        KinematicsModule.ApplyAdjustedImpulse(result.KnockbackImpulse);
        if (OnFire != null)
        {
            OnFire(result);
        }
    }

    // A dash holds the round's interstitial sequence until the body comes to rest, so that actions queued behind it (the dash's kick) wait for it.
    // Its impulse, as a blow's, moves the body only at the next physics step, so the body's rest is not looked at before then.
    public void Dash(Vector3 impulse)
    {
        KinematicsModule.ApplyAdjustedImpulse(impulse);
        DashLens = DashLens ?? this.InjectResolveType<CombatState>().RequestInterstitialLensForCurrentRound();
        ImpulsePending = true;
        if (OnDash != null)
        {
            OnDash(new DashConfiguration(new AimResult(impulse)));
        }
    }

    // How far an impulse slides the body along the ground before its friction stops it.
    public float ComputeProjectedDistance(Vector3 impulse)
    {
        Initialize();
        var velocity = impulse / Body.mass;
        velocity.y = 0f;
        return velocity.sqrMagnitude / (2f * Friction * Multiplier(FrictionLenses) * -Physics.gravity.y);
    }

    public Vector3 CalculateNearestGroundPosition(Vector3 position)
    {
        Initialize();
        float lift = transform.position.y - Shape.bounds.min.y;
        var ground = Physics.RaycastAll(new Ray(position + Vector3.up * lift, Vector3.down), float.MaxValue, 1)
            .Where(hit => hit.collider != Shape)
            .OrderBy(hit => hit.distance);
        return ground.Any() ? ground.First().point + Vector3.up * lift : position;
    }

    public void JumpToGround(Vector3 position)
    {
        KinematicsModule.TeleportTo(CalculateNearestGroundPosition(position));
    }

    private bool IsGrounded
    {
        get
        {
            RaycastHit hit;
            return Physics.Raycast(new Ray(Shape.bounds.center, Vector3.down), out hit, Shape.bounds.extents.y + Shape.contactOffset, 1);
        }
    }

    void FixedUpdate()
    {
        if (!IsInitialized)
        {
            return;
        }

        if (Kinematics.IsPhysicallyActive && IsGrounded)
        {
            var sliding = Body.velocity;
            sliding.y = 0f;
            var slowdown = Friction * Multiplier(FrictionLenses) * -Physics.gravity.y * Time.fixedDeltaTime;
            Kinematics.ApplyRawVelocityChange(-Vector3.ClampMagnitude(sliding, slowdown));
        }

        if (DashLens != null && !ImpulsePending && !Kinematics.IsPhysicallyActive)
        {
            DashLens.Finish();
            DashLens = null;
        }

        if (!DeathBegun.IsPending() && DeathFinished.IsPending() && !ImpulsePending && !Kinematics.IsPhysicallyActive)
        {
            DeathFinished.Resolve(default(PlayerDeathOutcome));
            gameObject.GameplayDestroy();
        }
        ImpulsePending = false;
        VelocityBeforeContacts = Body.velocity;
    }

    void OnGameplayDestroy()
    {
        if (DashLens != null)
        {
            DashLens.Finish();
        }
    }

    // A bounce lens sends the body back off what it hits, its speed into the contact (before the contact stopped it) scaled by the lenses' multipliers.
    void OnCollisionEnter(Collision collision)
    {
        if (!IsInitialized || BounceLenses.Lenses.Count == 0 || collision.contacts.Length == 0)
        {
            return;
        }
        var normal = collision.contacts[0].normal;
        var into = Vector3.Dot(VelocityBeforeContacts, normal);
        if (into < 0f)
        {
            Kinematics.ApplyRawVelocityChange(-normal * into * Multiplier(BounceLenses));
        }
    }

    private static float Multiplier(ILensManagerWithDataType<float> lenses)
    {
        return lenses.Lenses.Aggregate(1f, (product, lens) => product * lens.Data);
    }

    public bool TryGetProperty(out ILensFactory<FrictionLens> result) { result = FrictionLenses; return true; }
    public bool TryGetProperty(out ILensFactory<BounceLens> result) { result = BounceLenses; return true; }
    public bool TryGetProperty(out HPModule result) { Initialize(); result = HP; return true; }
    public bool TryGetProperty(out IPhysicalHPModule result) { Initialize(); result = PhysicalHP; return true; }
    public bool TryGetProperty(out IKnockbackTarget result) { result = KinematicsModule; return true; }
}
