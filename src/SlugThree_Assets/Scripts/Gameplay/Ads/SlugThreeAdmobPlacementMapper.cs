/*
 * Maps placement names to AdMob ad unit ids. Only the victory placement is defined, and an unknown
 * placement returns null instead of throwing.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade.Ads;
using UnityEngine;

public class SlugThreeAdmobPlacementMapper : IAdmobPlacementMapper
{
	public const string PLACEMENT_VICTORY = "victory";
	
	
	Dictionary<string, string> Map = new Dictionary<string, string>
	{
		{PLACEMENT_VICTORY, "YOUR_ADMOB_AD_UNIT_ID"}
	};

	public string AdUnitIdForPlacement(string placement)
	{
		if (Map.ContainsKey(placement))
		{
			return Map[placement];
		}

		return null;
	}

	/// <summary>
	/// Exposes the map's keys, so adding a placement to Map also lists it here.
	/// </summary>
	public IEnumerable<string> AllPlacements => Map.Keys;
}
