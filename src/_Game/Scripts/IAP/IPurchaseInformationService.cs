using System.Collections.Generic;
using DALRARA.SwitchBlade.Util.Promise;

namespace DALRARA.SwitchBlade.IAP {
	public interface IPurchaseInformationService {
		bool IsSkuPurchasedInLocalCache(string sku);

		IPromise<IList<PurchaseableInfo>> InfoForSkus(IList<string> skus);
	}
}
