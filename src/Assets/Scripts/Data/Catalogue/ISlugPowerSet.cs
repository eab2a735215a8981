using System.Collections.Generic;

public interface ISlugPowerSet
{
    ICollection<SlugPower> SlugPowers { get; }
}
