/*
 * Flat record of one slug object for ES2 serialization, filled from a SlugObject by Setup.
 */
using System.Collections.Generic;

public class SlugInstanceSaveData
{
    public string SlugId;
    public string TeirName;
    public Rarity Rarity;
    public int Value;
    public bool Identified;
    public List<string> PowerIds;

    public SlugInstanceSaveData()
    { }

    public void Setup(SlugObject instance)
    {
        SlugId = instance.Slug.name;
        TeirName = instance.TierName;
        Rarity = instance.Rarity;
        Value = instance.Value;
        Identified = instance.Identified;
        PowerIds = new List<string>();
        foreach(SlugPower power in instance.Powers)
        {
            // Null powers are skipped, so PowerIds may hold fewer entries than Powers.
            if (power != null)
            {
                PowerIds.Add(power.name);
            }
        }
    }
}
