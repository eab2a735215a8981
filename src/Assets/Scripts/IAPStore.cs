/*
 * PurchaseProcessor credits coins for a completed transaction. IAPStore collects the SKUs from its
 * data list, requests their store information once, and hands each data entry to a child
 * PurchaseNode. The nodes later wait on SessionSKUInfos to fill in their prices. If the
 * information request fails, the store GameObject is destroyed.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.IAP;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;

public class PurchaseProcessor : IPurchaseProcessor
{
	private IPurchaseValueMapper ValueMapper;
	private SlugThreeAnalyticsService AnalyticsService;
	private PlayerInventory PlayerInventory;

	public PurchaseProcessor(IPurchaseValueMapper valueMapper, SlugThreeAnalyticsService analyticsService, PlayerInventory playerInventory)
	{
		this.ValueMapper = valueMapper;
		this.AnalyticsService = analyticsService;
		this.PlayerInventory = playerInventory;
	}

	void IPurchaseProcessor.PurchaseProduct(string transaction)
	{
		// The lookup comes first, so if it throws, no coins are added and nothing is reported.
		int coinsAmount = ValueMapper.GetValueForSKU(transaction);
		PlayerInventory.ModifyCoinBalance(coinsAmount);
		AnalyticsService.ReportCoinsPurchased(coinsAmount);
	}
}

public interface IStore
{
	void Close();
	IPromise<IList<PurchaseableInfo>> SessionSKUInfos { get; }
}

public class IAPStore : SwitchBladeInitializableBehaviour, IStore
{

	[SerializeField]
	private PurchaseNodeDataList Purchasables;

	[SerializeField]
	private GameObject ContentLocation;

	[SwitchBladeInject]
	private IPurchaseInformationService PurchaseInformation;
	[SwitchBladeInject]
	private SimplePrefabFactory PrefabFactory;

	private IPromise<IList<PurchaseableInfo>> SessionPurchaseableInfo;

	private List <string> Skus = new List<string>();

	protected override void Initialized()
	{
		this.InjectFields();

		// Includes inactive children, since PurchaseNode deactivates its own GameObject when
		// initialized.
		PurchaseNode[] purchaseNodes = GetComponentsInChildren<PurchaseNode>(true);

		for (int i = 0; i < Purchasables.PurchaseNodeDatas.Length; i++) {

			Debug.Log ("IAP: Purchasables.PurchaseNodeDatas[i].Sku: " + Purchasables.PurchaseNodeDatas[i].Sku);

			Skus.Add (Purchasables.PurchaseNodeDatas[i].Sku);
		}

		// One request covers all SKUs, and every caller of SessionSKUInfos gets this same promise.
		SessionPurchaseableInfo = PurchaseInformation.InfoForSkus(Skus);
		SessionPurchaseableInfo.Done(() =>{ })
		.Fail(e => { Destroy(gameObject); });


		// Data and nodes are paired by index up to the shorter of the two, so extra data entries
		// or extra nodes are left unset.
		for (int i = 0; i < Purchasables.PurchaseNodeDatas.Length && i < purchaseNodes.Length; i++)
		{
			purchaseNodes[i].Setup(Purchasables.PurchaseNodeDatas[i]);
		}
	}
		
	public void Close()
	{
		Initialize();
		Destroy(gameObject);
	}

	/// <summary>
	/// Initialize is invoked before reading because SessionPurchaseableInfo is assigned only in
	/// Initialized.
	/// </summary>
	public IPromise<IList<PurchaseableInfo>> SessionSKUInfos
	{
		get
		{
			Initialize();
			return SessionPurchaseableInfo;
		}
	}
}
