/*
 * Builds a debug list with one entry per combat encounter asset under the Resources folder
 * "Data/CombatEncounter". Each entry is an instance of the prefab, parented here, given its
 * encounter, and labelled with the asset's name. The list is built only once.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.UI;

public class DebugListCombatEncounters : SwitchBladeInitializableBehaviour
{
    public GenerateCombatEncounter Prefab;
    private bool HasGenerated = false;

    protected override void Initialized()
    {
        if (isActiveAndEnabled)
        {
            InitializedThenEnabled();
        }
    }

    protected override void InitializedThenEnabled()
    {
        // Guards against a second pass, which would duplicate every entry.
        if (HasGenerated == false)
        {
            HasGenerated = true;

            var allItems = Resources.LoadAll<SlugThreeCombatEncounter>("Data/CombatEncounter");

            foreach (var v in allItems)
            {
                var e = Instantiate(Prefab);
                e.Encounter = v;
                // Passing false keeps the prefab's local layout values instead of preserving its
                // world placement.
                e.transform.SetParent(transform, false);

                var texts = e.GetComponentsInChildren<Text>(true);
                foreach (var t in texts)
                {
                    t.text = v.name;
                }
            }
        }
    }
}
