using DALRARA.SwitchBlade;
using UnityEngine;

public class CombatResolution : SwitchBladeInitializableBehaviour, IPendingCombatEncounterCanceller {
    [SerializeField] public GameObject VictoryScreen;
    [SerializeField] public GameObject DefeatScreen;
    [SerializeField] public BeginCavernProcedure ReturnToCavern;

    [SwitchBladeInject] private CombatState State;
    [SwitchBladeInject] private PendingCombatEncounter Encounter;
    [SwitchBladeInject] private PlayerInventory Inventory;
    [SwitchBladeInject] private ISwitchBladeObjectFactory<PopulateLootReport.LootReportInfo, PopulateLootReport> LootReportFactory;
    [SwitchBladeInjectOptional] private SlugThreeAnalyticsService AnalyticsService;

    private bool Resolved;

    protected override void Initialized() {
        this.InjectFields();
    }

    void Update() {
        Initialize();
        if (Resolved || State.CombatStartTimestamp == null) {
            return;
        }
        if (!State.AreEnemiesPresent) {
            Resolve(AnalyticsCombatOutcomeType.encounter_victory, VictoryScreen);
            ShowLoot(Encounter.PeekPendingEncounter());
            Encounter.ReportPendingCombatEncounterWon();
        } else if (!State.AreFriendliesPresent) {
            Resolve(AnalyticsCombatOutcomeType.encounter_defeat, DefeatScreen);
        }
    }

    private void Resolve(AnalyticsCombatOutcomeType outcome, GameObject screen) {
        Resolved = true;
        var info = Encounter.PeekPendingEncounter();
        if (AnalyticsService != null && info != null && State.CombatStartTimestamp != null) {
            var duration = Time.unscaledTime - State.CombatStartTimestamp.Value;
            AnalyticsService.ReportCombatOutcome(new AnalyticsCombatOutcome(outcome, duration, State.RoundInfo.RoundNumber), info);
        }
        if (screen != null) {
            screen.SetActive(true);
        }
    }

    public void FinishVictoryScreen() {
        Initialize();
        if (VictoryScreen != null) {
            VictoryScreen.SetActive(false);
        }
        Encounter.TryConsumePendingEncounter();
        if (ReturnToCavern != null) {
            ReturnToCavern.LoadCavern();
        }
    }

    // The won encounter's loot goes to the inventory, and its report shows over the victory screen.
    private void ShowLoot(CombatEncounterInfo info) {
        if (info != null && info.LootBox != null) {
            var loot = Inventory.ProcessLoot(info.LootBox);
            if (AnalyticsService != null && loot != null) {
                AnalyticsService.ReportLoot(AnalyticsLootSource.loot_reward, loot);
            }
            LootReportFactory.Create(new PopulateLootReport.LootReportInfo(loot));
        }
    }

    public void TryCancelCombatEncounter() {
        Initialize();
        if (!Resolved) {
            Resolve(AnalyticsCombatOutcomeType.encounter_forfeit, null);
        }
        Encounter.TryConsumePendingEncounter();
    }
}
