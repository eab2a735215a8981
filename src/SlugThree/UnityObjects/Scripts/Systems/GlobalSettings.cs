/*
 * Static lookup tables for rarity tiers, indexed by the integer value of Rarity: resource ids,
 * localization keys, minimum power values, and text and light colors. GetRarityFromPowerRating
 * maps a power value onto a tier using the power table.
 */
using UnityEngine;

public class GlobalSettings
{
    public static string[] RarityResourceId = new string[] {
        "Common",
        "Uncommon",
        "Rare"
    };

    public static string[] RarityNameKeys = new string[]
    {
        "tier_common",
        "tier_uncommon",
        "tier_rare"
    };

    public static int[] RarityPowerValues = new int[]{
        2,
        4,
        6
    };

    public static Color[] RarityTextColors = new Color[]
    {
        new Color(85f / 255f, 254f / 255f, 184f / 255f),
        new Color(153f / 255f, 236f / 255f, 1f),
        new Color(237f / 255f, 156f / 255f, 1f),
        new Color(1f, 248f / 255f, 164f / 255f),
    };

    public static Color[] RarityLightColors = new Color[]
    {
        new Color(43f / 255f, 1f, 108f / 255f),
        new Color(43f / 255f, 218f / 255f, 1f),
        new Color(147f / 255f,67f / 255f, 1f),
        new Color(1f, 248f / 255f, 164f / 255f),
    };

    /// <summary>
    /// Later matches overwrite earlier ones, so the highest threshold reached wins: 5 gives index
    /// 1, 9 gives index 2, and 1 stays Common.
    /// </summary>
    public static Rarity GetRarityFromPowerRating(int value)
    {
        Rarity rarity = Rarity.Common;
        for (int i = 0; i < RarityPowerValues.Length; ++i)
        {
            if (value >= RarityPowerValues[i])
            {
                rarity = (Rarity)i;
            }
        }
        return rarity;
    }
}
