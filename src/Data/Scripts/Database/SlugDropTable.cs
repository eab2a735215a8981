/*
 * Asset holding an editable list of slug tiers; it stores data only.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/Slug Drop Table")]
public class SlugDropTable : ScriptableObject
{
    public List<SlugTier> SlugTiers;
}
