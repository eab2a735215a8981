/*
 * A player-controlled character. Awake adds its actor, targeting, navigation and dash components.
 * Initialization puts a drag handler on the interaction collider, and each finished drag becomes a
 * direction and power handed to the drag delegate. Power maps drag distance beyond the outer dead
 * zone through FlingPower. Dash turns that power into an impulse scaled by its square root,
 * MaxFlingImpulse and body mass. Info, skin and resources all come from the PlayerState set by the
 * nested Factory. The Factory positions the instance, registers it with combat state and then
 * initializes its children.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;
using Zenject;

public class FriendlyCharacter : SwitchBladeInitializableBehaviour, ICurrentTeamStateSource, IShooter, IShotTarget,
    IPropertySource<IPhysicalHPModuleInfo>, IPropertySource<SpineCharacter>, IPropertySource<ICharacterTracker>,
    IPropertySource<ICharacterInfo>
{
    public AnimationCurve FlingPower;
    public float MaxFlingImpulse = 25f;
    public SphereCollider InteractionCollider;

    [SwitchBladeInject] private CombatConstants Constants;
    [SwitchBladeInject] private IPlayerHUDInfo Hud;
    [SwitchBladeInject] private IPlayerSelectionDelegate Selection;
    [SwitchBladeInject] private IShotTargetSelectionDelegate TargetSelection;
    [SwitchBladeInject] private IPlayerDragDelegate DragDelegate;
    private PlayerState State;
    [SwitchBladeInject] private CombatState CombatState;
    [SwitchBladeInject] private ISwitchBladeObjectFactory<DragHandler, DragVisualizer> DragVisFactory;
    private DashModule DashModule;

    private DragHandler DragHandler;
    private Collider Collider;
    private Rigidbody Body;
    /// <summary>
    /// Resolved once, on gameplay destruction, and exposed as FinishedParticipating.
    /// </summary>
    private Deferred IsDestroyed = new Deferred();

    [SwitchBladeInjectOptional]
    public IShotResultDelegate ShotResultDelegate { get; private set; }

    public float HorizontalOffsetRadius
    {
        get { return GetComponent<SphereCollider>().radius; }
    }

    public Vector3 ShotOrigin
    {
        get { return transform.position; }
    }

    public IShotTarget SelfTarget
    {
        get { return this; }
    }

    public PhysicsRig Rig { get; private set; }

    public IPromise FinishedParticipating
    {
        get { return IsDestroyed; }
    }

    public bool IsDragging
    {
        // Drag-related properties report nothing while the HUD disallows movement, even if a drag
        // is in progress.
        get { return CanDrag && DragHandler.CurrentDrag != null; }
    }

    public AimResult? CurrentAim
    {
        get
        {
            return Hud.PlayerAim;
        }
    }

    public AimResult? CurrentDrag
    {
        get
        {
            if (CanDrag)
            {
                // The direction points from the drag point back to the character, opposite the
                // pull: dragging 2 units left yields a rightward unit aim.
                if (DragHandler.CurrentDrag != null)
                    return new AimResult((transform.position - DragHandler.CurrentDrag.Value.DragPoint).normalized);
            }

            return null;
        }
    }

    public bool IsHumanCurrentlyDragging
    {
        get { return CanDrag && DragHandler.IsHumanCurrentlyDragging; }
    }

    public PendingDash? CurrentPendingDash
    {
        get
        {
            if (CanDrag)
            {
                // Pairs the dash direction with the rig's projected travel distance for the
                // impulse this drag would give on release.
                var direction = CurrentDrag;
                if (direction != null)
                    return new PendingDash(CurrentDrag.Value,
                        Rig.ComputeProjectedDistance(ComputeDashImpulse(DragHandler.CurrentDrag.Value)));
            }
            return null;
        }
    }

    private bool CanDrag
    {
        get { return Hud.PlayerCanMove; }
    }

    public Collider TargetCollider
    {
        get { return Collider; }
    }

    public string CharacterName
    {
        get { return gameObject.name; }
    }

    public TeamState CurrentState
    {
        get { return CombatState.FriendlyState; }
    }

    private void Awake()
    {
        gameObject.AddComponent<CombatActor>();
        gameObject.AddComponent<AlignedShotTarget>();
        gameObject.AddComponent<AINavAgentController>();
        DashModule = gameObject.AddComponent<DashModule>();
        Rig = GetComponent<PhysicsRig>();
    }

    protected override void Initialized()
    {
        this.InjectFields();

        Body = GetComponent<Rigidbody>();
        Collider = GetComponent<Collider>();

        DragHandler = InteractionCollider.gameObject.AddComponent<DragHandler>();
        DragHandler.OnDragFinished.AddListener(OnDragFinished);
        DragHandler.OnSelected.AddListener(OnSelected);
        DragHandler.MaxFlingDist = Constants.MaxFlingDist;
        DragHandler.OuterDeadZone = Constants.FlingDeadZone;
        DragHandler.InnerDeadZone = Constants.FlingInnerDeadZone;

        var vis = DragVisFactory.Create(DragHandler);
        vis.transform.SetParent(transform, true);

        Rig.DebugNameOverride = ToString();
    }

    private void OnGameplayDestroy()
    {
        if (IsDestroyed.IsPending())
            IsDestroyed.Resolve();
    }

    private void Update()
    {
        // The collider and the drag handler both stay enabled only while the player can be
        // selected or can move.
        var eligible = Hud.CanSelectPlayer || Hud.PlayerCanMove;
        InteractionCollider.enabled = eligible;
        DragHandler.enabled = eligible;
    }

    public void Dash(Vector3 direction, float power)
    {
        // The dash module's pending kick is activated right after the rig dashes.
        Rig.Dash(ComputeDashImpulse(direction,
            power));
        DashModule.ActivatePendingKick();
    }

    private Vector3 ComputeDashImpulse(Vector3 direction, float power)
    {
        // The square root softens power. For example, power 0.25 with MaxFlingImpulse 25 and mass
        // 2 gives a magnitude of 0.5 × 25 × 2 = 25.
        return direction.normalized*Mathf.Sqrt(power)*MaxFlingImpulse*Body.mass;
    }

    private Vector3 ComputeDashImpulse(DragHandler.DragResult result)
    {
        var offset = result.DragPoint - transform.position;
        // Clamping makes drags beyond MaxFlingDist give full power.
        var flingOffset = Vector3.ClampMagnitude(offset, DragHandler.MaxFlingDist);

        // InverseLerp maps the outer dead zone to 0 and the maximum distance to 1 before the
        // curve. With a dead zone of 1 and a maximum of 3, a 2-unit drag gives 0.5.
        var power = FlingPower.Evaluate(Mathf.InverseLerp(DragHandler.OuterDeadZone, DragHandler.MaxFlingDist,
            flingOffset.magnitude));

        // Negated so the dash goes opposite the drag.
        return ComputeDashImpulse(offset.normalized*-1f,
            power);
    }

    private void OnDragFinished(DragHandler.DragResult result)
    {
        // Body is set in Initialized. The power mapping repeats ComputeDashImpulse, but direction
        // and power go to the drag delegate instead of dashing here.
        if (Body != null)
        {
            var offset = result.DragPoint - transform.position;
            var flingOffset = Vector3.ClampMagnitude(offset, DragHandler.MaxFlingDist);

            var power =
                FlingPower.Evaluate(Mathf.InverseLerp(DragHandler.OuterDeadZone, DragHandler.MaxFlingDist,
                    flingOffset.magnitude));
            DragDelegate.CompletedDrag(offset.normalized*-1f, power);
        }
    }

    private void OnSelected()
    {
        Selection.SelectPlayer();
    }

    private void OnTargeted()
    {
        TargetSelection.SelectTarget();
    }

    public override string ToString()
    {
        // Needs State and its skin to be set; Initialized also uses this string as the rig's debug
        // name.
        return "Human Character (" + State.Skin.name + ")";
    }

    /// <summary>
    /// Info serves as both the character info and the HP module info.
    /// </summary>
    public bool TryGetProperty(out ICharacterInfo result)
    {
        result = State.Info;
        return result != null;
    }

    public bool TryGetProperty(out IPhysicalHPModuleInfo result)
    {
        result = State.Info;
        return result != null;
    }

    public bool TryGetProperty(out SpineCharacter result)
    {
        result = State.Skin;
        return result != null;
    }

    public bool TryGetProperty(out ICharacterTracker result)
    {
        result = State.Resources;
        return result != null;
    }

    public class Factory : IFactory<FriendlyCharacterInfo, FriendlyCharacter>,
        ISwitchBladeObjectFactory<FriendlyCharacterInfo, FriendlyCharacter>
    {
        private readonly SimplePrefabFactory PrefabFactory;
        private readonly IBasicShotPrewarmer Prewarmer;
        private readonly FriendlyCharacter Character;

        /// <summary>
        /// The prefab is loaded from Resources once per factory, and the prewarmer is optional.
        /// </summary>
        public Factory(SimplePrefabFactory prefabFactory, [SwitchBladeInjectOptional] IBasicShotPrewarmer prewarmer = null)
        {
            PrefabFactory = prefabFactory;
            Prewarmer = prewarmer;
            Character = Resources.Load<FriendlyCharacter>("ProgrammerPrefabs/HumanCharacter");
        }

        public FriendlyCharacter Create(FriendlyCharacterInfo param)
        {
            // State is assigned straight after instantiation because ToString and the property
            // lookups depend on it.
            var inst = PrefabFactory.Instantiate(Character);
            inst.State = param.State;
            // Raises the ground position by the sphere collider's radius so the sphere rests on
            // the ground, then converts it to parent-local space. The instance must have a parent.
            inst.transform.localPosition =
                inst.transform.parent.worldToLocalMatrix.MultiplyPoint(param.GroundPosition +
                                                                       new Vector3(0f,
                                                                           inst.GetComponent<SphereCollider>().radius,
                                                                           0f));

            param.CombatState.RegisterFriendlyCharacter(inst, param.State);

            // Children are initialized only after State is set and the character is registered.
            inst.gameObject.InitializeChildren();

            // The basic shot is warmed up only when a prewarmer was bound.
            if (Prewarmer != null)
                Prewarmer.PrewarmBasicShot(param.State.Info.BasicShot);
            return inst;
        }
    }

    public struct FriendlyCharacterInfo
    {
        public CombatState CombatState;
        public PlayerState State;
        public Vector3 GroundPosition;

        public FriendlyCharacterInfo(CombatState combatState, PlayerState state, Vector3 groundPosition)
        {
            CombatState = combatState;
            State = state;
            GroundPosition = groundPosition;
        }
    }
}
