/*
 * Buys a slug from the store with coins. When the balance covers the price, it deducts the coins,
 * creates an identified slug at the rarity's power value, adds it to the inventory and reports the
 * purchase. Otherwise it shows a localized not-enough-coins confirmation that opens the IAP store.
 */
using System;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.LocalizationTools;

public class BeginSlugPurchaseProcedure : SwitchBladeInitializableBehaviour
{
	[SwitchBladeInject]
	private PlayerInventory PlayerInventory;

	[SwitchBladeInject]
	private LocalizationService LocalizationService;

	[SwitchBladeInjectOptional]
	private SlugThreeAnalyticsService AnalyticsService;

	protected override void Initialized()
	{
		this.InjectFields();
	}

	public SlugObject Buy(SlugStoreInfo info)
	{
		if (PlayerInventory.CoinBalance >= info.Price)
		{
			PlayerInventory.ModifyCoinBalance(-info.Price);
			// The rarity enum's integer value indexes GlobalSettings.RarityPowerValues.
			SlugObject slug = PlayerInventory.GenerateSlugInstance(info.Slug, GlobalSettings.RarityPowerValues[(int)info.Rarity], info.Rarity);
			slug.Identified = true; // since the player's purchased it, they know what it is already.
			PlayerInventory.AddSlugToInventory(slug);
			if (AnalyticsService != null)
			{
				AnalyticsService.ReportSlugPurchased(info, slug);
			}
			return slug;
		}
		else
		{
			string msg = LocalizationService.GetLocalizedString("message_notEnoughCoins", LocalizedTextCategory.ui.ToString());
			Action showIAP = () => { this.GetComponent<BeginIAPPopupProcedure>().Show(); };
			ConfirmationPopupInfo popup = new ConfirmationPopupInfo(msg, showIAP, true);
			this.GetComponent<BeginConfirmationProcedure>().ShowConfirmationWindow(popup);
			// Null tells the caller that nothing was bought.
			return null;
		}
	}
}
