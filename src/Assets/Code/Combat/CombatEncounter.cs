/*
 * Sets up and starts one combat scene. On initialization it builds a nested dependency container
 * for the scene. It picks the friendly deck, mana config, teams, soundtrack and deck-replenish
 * rule from a debug override component, the pending encounter or combat constants, in that order
 * of precedence. It then spawns the combat prefabs. On its first Update it selects a player, snaps
 * the camera to that player, begins combat and reports the start. The team-info getters call
 * Initialize before returning their field.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.ReleaseBuildService;
using Zenject;
using UnityEngine.EventSystems;
using UnityEngine;

/// <summary>
/// Lets other code cancel the pending encounter through this interface alone, without a reference
/// to CombatEncounter.
/// </summary>
public interface IPendingCombatEncounterCanceller
{
    void TryCancelCombatEncounter();
}

public interface ITeamInfoSource
{
    ManaConfig ManaConfig { get; }
    ISlugPowerSet FriendlyPowers { get; }
    FriendlyTeam FriendlySlingers { get; }
    EnemyTeam EnemySlingers { get; }
}


public class CombatEncounter : SwitchBladeInitializableBehaviour, IDestroying, IPendingCombatEncounterCanceller, ITeamInfoSource, IPropertySource<SwitchBladeNestedContainer>
{
    [SerializeField]
    bool IsTutorialEncounter;
    public GameObject tutorialHud;
    /// <summary>
    /// Set by OnApplicationQuit, OnDestroy and OnDisable, and never cleared in this class.
    /// </summary>
    bool IsDestroying;
    [SwitchBladeInject]
    SwitchBladeFactory.ZenjectNestedContainerFactory Factory;
    [SwitchBladeInject]
    PlayerInventory Inventory;
    [SwitchBladeInject]
    PendingCombatEncounter Encounter;
    [SwitchBladeInject]
    IReleaseBuildService ReleaseBuildService;
    [SwitchBladeInjectOptional]
    SlugThreeAnalyticsService AnalyticsService;


    ManaConfig FriendlyManaConfig;
    FriendlyTeam FriendlySlingerTeam;
    EnemyTeam EnemySlingerTeam;
    ISlugPowerSet FriendlyDeck;
    SwitchBladeNestedContainer Container;
    bool GameStarted;

    [SerializeField]
    private bool DisplayMana = true;

    ManaConfig ITeamInfoSource.ManaConfig
    {
        get
        {
            Initialize();
            return FriendlyManaConfig;
        }
    }
    ISlugPowerSet ITeamInfoSource.FriendlyPowers
    {
        get
        {
            Initialize();
            return FriendlyDeck;
        }
    }

    /// <summary>
    /// Also reports true while the object is inactive in the hierarchy, even when none of the three
    /// callbacks has run.
    /// </summary>
    public bool Destroying => IsDestroying || !gameObject.activeInHierarchy;
    public bool ShouldDisplayMana => DisplayMana;

    public bool IsTutorialLevel
    {
        get
        {
            return IsTutorialEncounter;
        }
    }

    protected override void Initialized()
    {
        this.InjectFields();

        // These bindings go in before the installer runs, so the installer's bindings can resolve
        // the default parent transform, the instantiator and this object as IDestroying.
        var subContainer = Factory.ParentContainer.CreateSubContainer();
        subContainer.Bind<Transform>("InstantiateDefaultParent").ToInstance(transform);
        subContainer.Bind<SwitchBladeInstantiator>().ToSingle();
        subContainer.Bind<IDestroying>().ToInstance(this);

        subContainer.Install<CombatEncounterZenjectInstaller>();

        Container = Factory.Create(subContainer);

        var constants = subContainer.Resolve<CombatConstants>();
        var debugOverride = GetComponent<CombatEncounterDebugOverride>();

        // A debug override on the same GameObject replaces the constant outright, and its field
        // defaults to true.
        if(debugOverride != null)
        {
            DeckReplenishOverride = debugOverride.DeckReplenishOverride;
        }
        else
        {
            DeckReplenishOverride = constants.DrawFromDiscardPile;
        }



        var soundtrack = constants.DefaultSoundtrack;
        EnemyTeam targetEnemyTeam = null;
        FriendlyTeam friendlySlingerOverride = null;
        // The encounter is only peeked here, so it stays pending; TryCancelCombatEncounter is what
        // consumes it.
        var encounterInfo = Encounter.PeekPendingEncounter();
        if (encounterInfo != null)
        {
            // With no pending encounter, or with one that has no friendly team, the constants
            // supply the friendly team. The enemy team comes only from the encounter or the debug
            // override, so it can end up null.
            if (encounterInfo.FriendlyTeam != null)
                friendlySlingerOverride = encounterInfo.FriendlyTeam;
            else
                friendlySlingerOverride = constants.FriendlySlingers;

            targetEnemyTeam = encounterInfo.EnemyTeam;

            LootBox = encounterInfo.LootBox;
            Tier = encounterInfo.Tier;

            if (encounterInfo.SoundtrackOverride != null)
                soundtrack = encounterInfo.SoundtrackOverride;
        }
        else
        {
            friendlySlingerOverride = constants.FriendlySlingers;
        }

        // Each value takes the debug override's field when that field is non-null, and otherwise
        // the fallback. For example, an override with only EnemyTeamOverride set gives that enemy
        // team, while the deck still comes from the inventory.
        FriendlyDeck = debugOverride != null && debugOverride.FriendlyDeckOverride != null ? debugOverride.FriendlyDeckOverride : Inventory.GetSlugPowers();
        FriendlyManaConfig = debugOverride != null && debugOverride.TeamInfoOverride != null ? debugOverride.TeamInfoOverride : constants.FriendlyManaConfig;
        FriendlySlingerTeam = debugOverride != null && debugOverride.FriendlyTeamOverride != null ? debugOverride.FriendlyTeamOverride : friendlySlingerOverride;
        EnemySlingerTeam = debugOverride != null && debugOverride.EnemyTeamOverride != null ? debugOverride.EnemyTeamOverride : targetEnemyTeam;

        // Force awake to occur so these are ready for position updates.
        var pathfinding = subContainer.Resolve<AstarPath>();
        var factory = subContainer.Resolve<SimplePrefabFactory>();

        // Tear out the sample scenes main camera
        if (Camera.main)
            Destroy(Camera.main.gameObject);

        // Tear out the sample scene's event system
        if (EventSystem.current)
            Destroy(EventSystem.current.gameObject);



        // Instantiate soundtrack.
        if (soundtrack != null)
        {
            var s = factory.InstantiateBlankGameObject("Soundtrack");
            s.AddComponent<SoundtrackOverride>().Soundtrack = soundtrack;
        }

        factory.InstantiateGameObject(Resources.Load<GameObject>("ProgrammerPrefabs/CombatEventSystem"));
        factory.InstantiateGameObject(Resources.Load<GameObject>("ProgrammerPrefabs/CombatCameraSystem"));
        // A tutorial encounter uses the scene's tutorialHud instead of the HUD prefab, so
        // tutorialHud must be assigned when IsTutorialEncounter is set.
        if (!IsTutorialEncounter)
            factory.InstantiateGameObject(Resources.Load<GameObject>("ProgrammerPrefabs/HUD"));
        else
            tutorialHud.SetActive(true);

        factory.InstantiateGameObject(Resources.Load<GameObject>("ProgrammerPrefabs/CombatLightingRig"));
        subContainer.Resolve<CombatSelectionController>().Initialize();

        // The debug canvas is created only when the build is not a release build.
        if (!ReleaseBuildService.IsReleaseBuild)
        {
            subContainer.Resolve<SimplePrefabFactory>().InstantiateGameObject(Resources.Load<GameObject>("ProgrammerPrefabs/CombatDebugCanvas"));
        }
    }

    void Update()
    {
        // Startup runs once, on the first Update. It depends on Container having been set by
        // Initialized.
        if (GameStarted)
            return;

        var controller = Container.Container.Resolve<CombatSelectionController>();
        // When no player is selectable, the selection and camera snap are skipped, but combat
        // still begins.
        var select = controller.MostSelectablePlayer;
        if (select != null)
        {
            controller.TrySelectCharacter(select);
            var scrollService = Container.Container.Resolve<CombatScrollService>();
            scrollService.SnapTo(select.transform.position);
        }

        GameStarted = true;
        Container.Container.Resolve<CombatState>().TryBeginCombat();

        // The analytics service is injected as optional, so it can be absent.
        if (AnalyticsService != null)
            AnalyticsService.ReportCombatStarted(Encounter.PeekPendingEncounter());
    }

    void OnApplicationQuit()
    {
        IsDestroying = true;
    }

    void OnDestroy()
    {
        IsDestroying = true;
    }

    void OnDisable()
    {
        IsDestroying = true;
    }


    public void TryCancelCombatEncounter()
    {
        Encounter.TryConsumePendingEncounter();
    }

    /// <summary>
    /// Returns false when Container is still null after Initialize.
    /// </summary>
    public bool TryGetProperty(out SwitchBladeNestedContainer result)
    {
        Initialize();
        result = Container;
        if (result != null)
        {
            return true;
        }

        return false;
    }

    public LootBox LootBox;
    public DifficultyTier Tier;
    /// <summary>
    /// Unlike the team getters, this does not call Initialize, so it reads false until Initialized
    /// has run.
    /// </summary>
    public bool DrawFromDiscardPile { get { return DeckReplenishOverride; } }
    public FriendlyTeam FriendlySlingers { get { Initialize(); return FriendlySlingerTeam; } }
    public EnemyTeam EnemySlingers { get { Initialize(); return EnemySlingerTeam; } }
    bool DeckReplenishOverride;
}

/// <summary>
/// A component that changes combat setup for testing. Null fields fall through to the normal
/// sources.
/// </summary>
public class CombatEncounterDebugOverride : MonoBehaviour
{
    public ManaConfig TeamInfoOverride;
    public SlugPowerSetOverride FriendlyDeckOverride;
    public FriendlyTeam FriendlyTeamOverride;
    public EnemyTeam EnemyTeamOverride;

    public bool DeckReplenishOverride = true;
}
