namespace DALRARA.SwitchBlade.IAP {
	public interface IOPenIABPurchaseProcessor {
		void PurchaseProduct(OpenIABTransaction transaction);
	}
}
