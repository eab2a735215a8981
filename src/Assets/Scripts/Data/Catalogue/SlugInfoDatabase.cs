using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SlugInfoDatabase
{
    private SlugPower[] Powers;
    private SlugSet StartingSlugs;

    public SlugInfoDatabase()
    {
        Powers = Resources.LoadAll<SlugPower>("Data/Slugs");
        StartingSlugs = Resources.Load<SlugSet>("Data/Slugs/SlugSet/StartingSlugs");
    }

    public Slug DefaultFallback
    {
        get { return StartingSlugs.Slugs[0]; }
    }

    public IEnumerable<SlugPower> PowersForSlug(Slug slug)
    {
        return Powers.Where(p => p.Slug == slug);
    }
}
