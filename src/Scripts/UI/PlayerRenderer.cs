/*
 * Drives a Spine character's visuals from an IPlayerRendererDelegate. The nested Factory
 * instantiates the renderer prefab and the character's skeleton animator, wires four UnityEvents
 * to the character's sound listeners, and hands over the mount point and delegate. At runtime, the
 * delegate's fire, damage and dash events and its destruction promises feed UpdateRig. UpdateRig
 * picks a held pose, flips the skeleton to face a direction and sets animator booleans, while
 * LateUpdate keeps the renderer on its mount point.
 */
using UnityEngine;
using UnityEngine.Events;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using DALRARA.SwitchBlade.Util.AnimParameters;
using Zenject;

public class PlayerRenderer : MonoBehaviour
{
    #region Inject
    public GameObject SpineContainer;

    [LimitAnimParameter(LimitAnimParameterType.Trigger)]
    public AnimParameterSelector ExplodeTrigger;

    public AnimStateHandle FinishedDestructionState;
    public ArtFader PlayerArtFader;
    #endregion

    /// <summary>
    /// Both prefabs are loaded once in the constructor, so each Create call only instantiates
    /// copies.
    /// </summary>
    public class Factory : IFactory<Transform, PlayerRenderer>, ISwitchBladeObjectFactory<Transform, PlayerRenderer>
    {
        private SimplePrefabFactory PrefabFactory;
        private SpineCharacter Character;
        private IPlayerRendererDelegate PlayerDelegate;
        private Shader CombatCharacterShader;

        private PlayerRenderer Prefab;
        private SkeletonAnimator AnimatorPrefab;
        private ListenForEvent[] SFXListeners;

        public Factory(SimplePrefabFactory factory, SpineCharacter character, IPlayerRendererDelegate del, WorldConstants constants)
        {
            PrefabFactory = factory;
            Character = character;
            PlayerDelegate = del;
            CombatCharacterShader = constants.SpineWorldShader;

            Prefab = Resources.Load<PlayerRenderer>("ProgrammerPrefabs/PlayerRenderer");
            AnimatorPrefab = Character.LoadPrefab();
        }

        public PlayerRenderer Create(Transform t)
        {
            var renderer = PrefabFactory.Instantiate(Prefab, t.position, t.rotation);
            var animator = PrefabFactory.Instantiate(AnimatorPrefab, t.position, t.rotation);

            animator.transform.SetParent(renderer.SpineContainer.transform, true);
            var customizer = animator.GetComponent<SpineCharacterCustomizer>();
            // The combat controller override applies only when the customizer, its AnimatorSet and
            // the override all exist.
            if (customizer != null)
            {
                if (customizer.AnimatorSet != null)
                {
                    if (customizer.AnimatorSet.CombatControllerOverride != null)
                    {
                        animator.GetComponent<Animator>().runtimeAnimatorController = customizer.AnimatorSet.CombatControllerOverride;
                    }
                }
            }

            var characterSFXPrefab = PrefabFactory.Instantiate(Character.characterSFX.LoadSFXPrefab(), t.position, t.rotation);
            
            characterSFXPrefab.SetParent(renderer.transform);
            ListenForEvent[] SFXListeners = characterSFXPrefab.GetComponentsInChildren<ListenForEvent>();

            // Listener order is fixed: the first four ListenForEvent components under the SFX
            // prefab map to wounded, fatally wounded, dash and explosion start, so the prefab
            // needs at least four of them.
            renderer.OnPlayerWounded.AddListener(SFXListeners[0].TriggerEvent);
            renderer.OnPlayerFatallyWounded.AddListener(SFXListeners[1].TriggerEvent);
            renderer.OnPlayerDash.AddListener(SFXListeners[2].TriggerEvent);
            renderer.OnPlayerExplosionStart.AddListener(SFXListeners[3].TriggerEvent);

            renderer.PlayerArtFader.AddRenderer(animator.GetComponent<MeshRenderer>());

            renderer.MountPoint = t;
            renderer.Character = PlayerDelegate;
            renderer.Animator = animator.GetComponent<Animator>();
            renderer.SpineAnimation = animator.GetComponent<SkeletonAnimator>();
            renderer.SpineAnimation.zSpacing = -0.03f;

            DisableWhenOffCamera disableComponent = animator.gameObject.AddComponent<DisableWhenOffCamera>();
            disableComponent.EnabledWhenVisible.Add(renderer.SpineAnimation);

            OverrideSpineShaders spineOverrides = animator.gameObject.AddComponent<OverrideSpineShaders>();
            spineOverrides.Shader = CombatCharacterShader;

            disableComponent.EnabledWhenVisible.Add(spineOverrides);

            // Runs last, after MountPoint, Character and the animator fields are assigned.
            renderer.gameObject.InitializeChildren();

            return renderer;
        }
    }

    public UnityEvent OnPlayerWounded;
    public UnityEvent OnPlayerFatallyWounded;
    public UnityEvent OnPlayerDash;
    public UnityEvent OnPlayerExplosionStart;
    public UnityEvent OnPlayerShoot;

    /// <summary>
    /// Tracked so that entering the slide charge sets the facing once instead of every frame.
    /// </summary>
    enum HoldPose
    {
        None,
        Aim,
        SlideCharge
    }

    /// <summary>
    /// Kept until the delegate reports idle; it picks the dashing or damage flags and decides
    /// whether movement faces backwards.
    /// </summary>
    enum LastHitType
    {
        None,
        Damage,
        Dash
    }


    private Transform MountPoint;

    private IPlayerRendererDelegate Character;

    public float VelocityThreshold = 2f;
    public float OffsetTowardsCameraDistance = .87f;

    private Animator Animator;
    private SkeletonAnimator SpineAnimation;

    private LastHitType LastHit = LastHitType.None;
    private HoldPose HeldPose = HoldPose.None;

    /// <summary>
    /// Set by damage events and cleared each Update, so several hits in one frame raise
    /// OnPlayerWounded only once.
    /// </summary>
    private bool PendingDamage;

    void Start ()
    {
        this.InjectFields();

        // When destruction begins, the Die trigger plays and the fatal wound event fires;
        // Character must be assigned before Start runs.
        Character.BeginDestructionPromise.Always(() =>
        {
            Animator.SetTrigger("Die");
            OnPlayerFatallyWounded.Invoke();
        });

        // The DelayEndOfRound added here holds the current round open until this object is
        // disabled, while the explosion trigger plays.
        Character.FinishedDestructionPromise.Always(() =>
        {
            var activeSign = gameObject.AddComponent<DelayEndOfRound>();
            activeSign.InitializeAndEnable();

            ExplodeTrigger.ApplyTrigger();
            OnPlayerExplosionStart.Invoke();
        });

        if (Character != null)
        {
            Character.OnFire += Character_OnFire;
            Character.OnDamaged += Character_OnDamaged;
            Character.OnDash += Character_OnDash;
        }
    }

    void OnGameplayDestroy()
    {
        if (Character != null)
        {
            Character.OnFire -= Character_OnFire;
            Character.OnDamaged -= Character_OnDamaged;
            Character.OnDash -= Character_OnDash;
        }
    }

    private void Character_OnDash(DashConfiguration r)
    {
        LastHit = LastHitType.Dash;
        UpdateRig();

        OnPlayerDash.Invoke();
    }
    private void Character_OnDamaged(DamageResult r)
    {
        LastHit = LastHitType.Damage;
        UpdateRig();

        PendingDamage = true;
    }

    private void Character_OnFire(ShotResult r)
    {
        // Faces the aim direction before the Fire trigger; UpdateRig then skips velocity-based
        // facing while layer 0 is in the Fire state.
        FaceDirection(r.AimResult.AimDirection);

        Animator.SetTrigger("Fire");

        OnPlayerShoot.Invoke();
    }

    void Update()
    {
        // The wounded event fires only while destruction has not begun; a fatal hit goes through
        // the BeginDestructionPromise handler instead.
        if (PendingDamage && Character.BeginDestructionPromise.IsPending())
        {
            OnPlayerWounded.Invoke();
        }

        PendingDamage = false;

        UpdateRig();
    }

    void UpdateRig()
    {
        if (FinishedDestructionState.IsInSelectedState)
        {
            gameObject.GameplayDestroy();
        }

        if (Character != null)
        {
            // Once destruction begins, the pose and the animator flags are no longer updated.
            if (!Character.BeginDestructionPromise.IsPending())
            {
                return;
            }

            Vector3? faceDirection = null;

            // Charging a dash outranks aiming, which outranks free movement; the dash charge sets
            // the facing only on entry, and aiming sets none.
            if (Character.ChargingDashDirection != null)
            {
                if (HeldPose != HoldPose.SlideCharge)
                {
                    faceDirection = Character.ChargingDashDirection.Value.AimDirection;
                    HeldPose = HoldPose.SlideCharge;
                }
            }
            else if (Character.AimingShotDirection != null)
            {
                if (HeldPose != HoldPose.Aim)
                {
                    HeldPose = HoldPose.Aim;
                }
            }
            else
            {
                // With no held pose, facing follows velocity above VelocityThreshold unless Fire
                // is playing, and it is reversed after damage: moving along +x at speed 3 with a
                // threshold of 2 faces -x.
                HeldPose = HoldPose.None;

                if (!Animator.GetCurrentAnimatorStateInfo(0).IsName("Fire"))
                {
                    if (Character.CurrentCharacterVelocity.magnitude > VelocityThreshold)
                    {
                        faceDirection = Character.CurrentCharacterVelocity;

                        if (LastHit == LastHitType.Damage)
                        {
                            faceDirection = Character.CurrentCharacterVelocity * -1f;
                        }
                    }
                }

            }

            if (faceDirection != null)
            {
                FaceDirection(faceDirection.Value);
            }

            if (Character.IsIdle)
            {
                LastHit = LastHitType.None;
            }

            // Idle requires no held pose and no last hit; for example, aiming after a dash sets
            // IsAimingShot and IsDashing together.
            var idle = HeldPose == HoldPose.None && LastHit == LastHitType.None;

            Animator.SetBool("IsIdle", idle);
            Animator.SetBool("IsChargingDash", HeldPose == HoldPose.SlideCharge);
            Animator.SetBool("IsAimingShot", HeldPose == HoldPose.Aim);
            Animator.SetBool("IsDashing", !idle && LastHit == LastHitType.Dash);
            Animator.SetBool("IsTakingDamage", !idle && LastHit == LastHitType.Damage);
        }
    }

    void LateUpdate()
    {
        // Only the position follows the mount point; Unity's destroyed-object check stops the
        // following once the mount point is gone.
        if (MountPoint)
        {
            transform.position = MountPoint.position;
        }
    }

    void FaceDirection(Vector3 worldDirection)
    {
        // Only the sign of local x matters: local (-0.2, 0, 5) flips the skeleton, and any x of 0
        // or more unflips it.
        var relativeDirection = transform.worldToLocalMatrix.MultiplyVector(worldDirection);
        SpineAnimation.skeleton.flipX = relativeDirection.x < 0 ? true : false;
    }
}
