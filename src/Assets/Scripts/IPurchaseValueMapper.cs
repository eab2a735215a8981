namespace DALRARA.SwitchBlade.IAP
{
	public interface IPurchaseValueMapper
	{
		int GetValueForSKU(string sku);
	}
}
