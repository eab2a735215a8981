using System.Collections.Generic;

namespace DALRARA.SwitchBlade.UpsightServiceUtils
{
	public interface IMarketPlacementMapper
	{
		IEnumerable<string> UpsightPlacements { get; }
	}
}
