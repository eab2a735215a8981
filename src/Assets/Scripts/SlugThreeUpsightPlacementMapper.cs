/*
 * Reports every SlugThreePlacementIdentifier member name as a placement, computed once at
 * construction, so each enum member adds a placement.
 */
using System;
using System.Collections.Generic;
using DALRARA.SwitchBlade.UpsightServiceUtils;

public class SlugThreeUpsightPlacementMapper : IMarketPlacementMapper
{
	public SlugThreeUpsightPlacementMapper()
	{
		UpsightPlacements = Enum.GetNames(typeof(SlugThreePlacementIdentifier));
	}

	public IEnumerable<string> UpsightPlacements { get; private set; }
}
