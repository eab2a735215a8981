/*
 * Asset holding one slug instance: its Slug, its list of powers, tier name, rarity, value and
 * whether it has been identified. It can be created from the editor asset menu.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Slug Three/SlugInstance")]
public class SlugDefinition : ScriptableObject{
    public Slug Slug;
    public List<SlugPower> Powers;
    public string TierName;
    public Rarity Rarity;
    public int Value;
    public bool Identified;

    public SlugDefinition(Slug slug, List<SlugPower> powers, string tierName, int value, bool identified, Rarity rarity)
    {
        Slug = slug;
        Powers = powers;
        TierName = tierName;
        Value = value;
        Identified = identified;
        Rarity = rarity;
    }
}
