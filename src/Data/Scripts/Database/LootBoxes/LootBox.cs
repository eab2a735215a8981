/*
 * Asset holding the inputs of one loot box: a value range, a fixed coin amount, a list of
 * item-type chances and a list of predetermined slugs. It only stores data and computes nothing
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;

[HelpURL("https://docs.example/wiki/display/SLUG3/Loot+Tables")]
[CreateAssetMenu(menuName = "Slug Three/Loot Box")]
public class LootBox : ScriptableObject
{
    [Header("Value Range")]
    public int MinValue;
    public int MaxValue;
    public int specifiedCoinDrop;

    [Header("Random Item Pool")]
    public List<LootChance> lootTable = new List<LootChance>();

    [Header("Pre-determined Item Pool")]
    [Tooltip("Overrides the min and max loot value range")]
    public List<SlugDefinition> specifiedSlugs = new List<SlugDefinition>();
}
