/*
 * Asset implementing ISlugPowerSet from an editor list; each read of SlugPowers builds a new list
 * with null entries removed, so changing it leaves the asset untouched.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Slug Three/Slug Power Set")]
public class SlugPowerSetOverride : ScriptableObject, ISlugPowerSet
{
    [SerializeField]
    private List<SlugPower> Powers;

    public ICollection<SlugPower> SlugPowers
    {
        get { return Powers.Where(o=>o != null).ToList(); }
    }
}
