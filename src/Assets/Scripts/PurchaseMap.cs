/*
 * A fixed table from four store SKUs to the coin amount each grants. It is used to list the
 * purchasable SKUs and to value a completed transaction.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade.IAP;

public class PurchaseMap : IPurchaseValueMapper, IPurchaseMap
{

	public PurchaseMap()
	{
		// Replaces the empty dictionary from the field initializer, which runs before this
		// constructor body.
		ConsumableRewardMap = new Dictionary<string, int>() {
			{ "com.cyvetro.slugthree.coins_1000", 1000 },
			{ "com.cyvetro.slugthree.coins_3000", 3000 },
			{ "com.cyvetro.slugthree.coin_10000", 10000 },
			{ "com.cyvetro.slugthree.coins_30000", 30000 }
		};
	}

	private List<string> Map = new List<string>();
	private Dictionary<string, int> ConsumableRewardMap = new Dictionary<string, int>();

	public IEnumerable<string> AllAvailablePurchaseSkus
	{
		get { return ConsumableRewardMap.Keys; }
	}

	public int GetValueForSKU(string sku)
	{
		// An unknown SKU throws KeyNotFoundException rather than returning zero.
		return ConsumableRewardMap[sku];
	}


}
