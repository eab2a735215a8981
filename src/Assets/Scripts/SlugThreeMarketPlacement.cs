/*
 * Loads one market placement when the component is initialized and enabled, naming it by the
 * member name of PlacementId.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using System;

public class SlugThreeMarketPlacement : SwitchBladeInitializableBehaviour
{
	public SlugThreePlacementIdentifier PlacementId;

	[SwitchBladeInject]
	private SlugThreeMarketService Service;

	protected override void Initialized()
	{
		base.Initialized();
		this.InjectFields();

		if (isActiveAndEnabled)
		{
			InitializedThenEnabled();
		}
	}

	protected override void InitializedThenEnabled()
	{
		base.InitializedThenEnabled();

		// Enum.GetName gives the same string that SlugThreePlacementIdProvider returns for this
		// identifier.
		Service.LoadSimplePlacement(Enum.GetName(typeof(SlugThreePlacementIdentifier), PlacementId));
	}
}
