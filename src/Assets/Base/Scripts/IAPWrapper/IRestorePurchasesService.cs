namespace DALRARA.SwitchBlade.IAP
{
	using DALRARA.SwitchBlade.Util.Promise;
	using System.Collections.Generic;

	public interface IRestorePurchasesService
	{
		IPromise<List<string>> TryRestorePurchases();
	}
}
