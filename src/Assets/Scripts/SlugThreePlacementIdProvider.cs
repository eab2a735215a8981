/*
 * Serves a placement id as the name of a serialized SlugThreePlacementIdentifier value.
 * SetPlacementId changes the value at runtime, and the name is recomputed on each read.
 */
using System;
using UnityEngine;

public class SlugThreePlacementIdProvider : MonoBehaviour, IPlacementIdProvider
{
	[SerializeField]
	private SlugThreePlacementIdentifier placementId;

	public string PlacementId
	{
		get { return Enum.GetName(typeof(SlugThreePlacementIdentifier), placementId); }
	}

	public void SetPlacementId(SlugThreePlacementIdentifier identifier)
	{
		placementId = identifier;
	}
}
