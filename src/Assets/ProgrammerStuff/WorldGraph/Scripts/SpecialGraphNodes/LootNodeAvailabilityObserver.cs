/*
 * Mirrors a GraphLootNode's availability into an animator bool and two GameObject lists,
 * refreshing once at initialization and again every frame.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using UnityEngine;
using DALRARA.SwitchBlade.Util.AnimParameters;


// Component to update the argument animator when the loot node has been collected.
public class LootNodeAvailabilityObserver : SwitchBladeInitializableBehaviour
{
    [SwitchBladeInject] GraphLootNode LootNode;


    // Animation.
    [LimitAnimParameter(LimitAnimParameterType.Bool)]
    public AnimParameterSelector IsLootConsumed = new AnimParameterSelector();

    // GameObject management.
    public List<GameObject> ActiveWhenIncomplete = new List<GameObject>();
    public List<GameObject> ActiveWhenComplete = new List<GameObject>();


    // SwitchBladeBehaviour methods:--------------------------------------------------------

    protected override void Initialized()
    {
        base.Initialized();
        this.InjectFields();
        // Applies state before the first frame.
        UpdateActiveness();
        if (isActiveAndEnabled)
        {
            InitializedThenEnabled();
        }
    }

    protected override void InitializedThenEnabled()
    {
        base.InitializedThenEnabled();
    }


    void UpdateActiveness()
    {
        // Loot counts as consumed whenever IsLootAvailable is false, which also covers a run with
        // no loot box assigned; for example, zero completions with Loot null reads as consumed.
        var isLootConsumed = !LootNode.IsLootAvailable;
        IsLootConsumed.ApplyBool(isLootConsumed);

        for (int i = ActiveWhenIncomplete.Count - 1; i >= 0; --i)
        {
            var element = ActiveWhenIncomplete[i];
            // Inverse test: entries are switched when their active flag equals consumed, so they
            // are only active while loot remains.
            if (element.activeSelf == isLootConsumed)
            {
                element.SetActive(!isLootConsumed);
            }
        }
        for (int i = ActiveWhenComplete.Count - 1; i >= 0; --i)
        {
            var element = ActiveWhenComplete[i];
            if (element.activeSelf != isLootConsumed)
            {
                element.SetActive(isLootConsumed);
            }
        }
    }

    void Update()
    {
        UpdateActiveness();
    }
}
