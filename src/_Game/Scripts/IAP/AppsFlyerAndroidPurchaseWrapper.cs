namespace DALRARA.SwitchBlade.IAP {
	public class AppsFlyerAndroidPurchaseWrapper : IOPenIABPurchaseProcessor {
		private AppsFlyerService.AppsFlyerService AppsFlyer;

		public AppsFlyerAndroidPurchaseWrapper(AppsFlyerService.AppsFlyerService appsFlyer) {
			AppsFlyer = appsFlyer;
		}

		public void PurchaseProduct(OpenIABTransaction transaction) {
			double revenue = 0;
			string currency = null;
			if (transaction.ProductOrNull != null) {
				double.TryParse(transaction.ProductOrNull.PriceValue, out revenue);
				currency = transaction.ProductOrNull.CurrencyCode;
			}
			AppsFlyer.TrackPurchase(transaction.Transaction.Sku, currency, revenue);
		}
	}
}
