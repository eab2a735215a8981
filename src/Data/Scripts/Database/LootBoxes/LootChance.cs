/*
 * Serializable pairing of a loot type with its float chance, edited inside LootBox assets.
 */
using System;

[Serializable]
public class LootChance
{
    public LootType type;
    public float chance;
}
