/*
 * Serializable tier record: a description, a power rating and an integer drop rate.
 */
using System;

[Serializable]
public class SlugTier
{
    public string TierDescription;
    public int PowerRating;
    public int DropRate;
}
