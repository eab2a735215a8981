/*
 * Holds a list of the given slug powers, enumerated once in the constructor.
 */
using System.Collections.Generic;
using System.Linq;

public class SlugPowerSet : ISlugPowerSet {

    public ICollection<SlugPower> SlugPowers {
        get;
        private set;
    }

    public SlugPowerSet(IEnumerable<SlugPower> powers) {
        SlugPowers = powers.ToList();
    }
}
