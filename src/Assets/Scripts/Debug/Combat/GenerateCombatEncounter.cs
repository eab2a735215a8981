/*
 * Starts a combat from a single encounter asset. Awake makes sure a BeginCombatProcedure exists,
 * initialization rolls a randomized encounter, and Begin hands it to that procedure.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

[ExecuteInEditMode]
public class GenerateCombatEncounter : SwitchBladeInitializableBehaviour
{
    public SlugThreeCombatEncounter Encounter;

    private CombatEncounterInfo Info;
    private BeginCombatProcedure Procedure;

    void Awake()
    {
        Procedure = this.gameObject.GetComponent<BeginCombatProcedure>();
        if (Procedure == null)
            Procedure = this.gameObject.AddComponent<BeginCombatProcedure>();
    }

    protected override void Initialized()
    {
        Info = Encounter.GenerateRandomizedCombatEncounter();
    }

    public void Begin()
    {
        // Triggers Initialized on first use, so Info is generated before it is checked.
        this.Initialize();

        if (Info != null)
            Procedure.LoadCombat(Info, null);
    }


}
