/*
 * Holds a slug with its powers, tier name, rarity, value and identified flag. Fields are filled
 * one by one, either from a SlugDefinition or from explicit arguments. The argument constructor
 * takes rarity last, so its parameter order differs from the field order.
 */
using System.Collections.Generic;

public class SlugObject
{
    public Slug Slug;
    public List<SlugPower> Powers;
    public string TierName;
    public Rarity Rarity;
    public int Value;
    public bool Identified;

    public SlugObject(SlugDefinition instance)
    {
        Slug = instance.Slug;
        Powers = instance.Powers;
        TierName = instance.TierName;
        Rarity = instance.Rarity;
        Value = instance.Value;
        Identified = instance.Identified;
    }
    public SlugObject(Slug slug, List<SlugPower> powers, string tierName, int value, bool identified, Rarity rarity)
    {
        Slug = slug;
        Powers = powers;
        TierName = tierName;
        Value = value;
        Identified = identified;
        Rarity = rarity;
    }
}
