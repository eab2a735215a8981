/*
 * One store entry, which starts hidden. Setup binds it to a SKU and image, waits for the store's
 * SKU information, and if the SKU is listed there, fills in the price and coin amount and shows
 * itself. Buy starts a purchase for the bound SKU and replays the particle effect on success; a
 * failure is only logged.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using System.Linq;
using DALRARA.SwitchBlade.IAP;
using UnityEngine.UI;

public class PurchaseNode : SwitchBladeInitializableBehaviour
{

	[SerializeField]
	public string Sku;

	[SerializeField]
	public Text Coins;

	[SerializeField]
	public Text Price;
	
	[SerializeField]
	public Image GoldImage;

	[SerializeField]
	public ParticleSystem Effect;

	[SwitchBladeInject]
	private IPurchaseService purchaseService;
	[SwitchBladeInject]
	private IStore store;
	[SwitchBladeInject]
	private IPurchaseValueMapper PurchaseMap;
	[SwitchBladeInject]
	private PlayerInventory PlayerInventory;
	[SwitchBladeInjectOptional]
	private SlugThreeAnalyticsService AnalyticsService;


	protected override void Initialized()
	{
		this.InjectFields();

		// Stays hidden until Setup finds store information for its SKU, so a SKU missing from the
		// results leaves it hidden.
		gameObject.SetActive(false);
	}

	public void Setup(PurchaseNodeData info)
	{
		Initialize();

		Sku = info.Sku;

		Debug.Log ("IAP: SKU: " + Sku);
		GoldImage.sprite = info.Image;

		// Runs when the shared session promise resolves; the result is read from the store again,
		// not passed to the callback.
		store.SessionSKUInfos.Done(() => 
			{
				var all = store.SessionSKUInfos.Result;

				var skuPurchaseInfo = all.FirstOrDefault(x => x.sku == Sku);

				Debug.Log ("IAP: skuPurchaseInfo: " + skuPurchaseInfo);

				if (skuPurchaseInfo != null)
				{
					Debug.Log ("IAP: SKU: " + skuPurchaseInfo.sku);
					Debug.Log ("IAP: SKU: " + skuPurchaseInfo.Price);

					// The price text comes from the store information, while the coin count comes
					// from the local value mapper.
					int coinsAmount = PurchaseMap.GetValueForSKU(Sku);
					Price.text = skuPurchaseInfo.Price;

					Coins.text = coinsAmount.ToString ();

					Debug.Log ("IAP: coinsAmount object: " + coinsAmount);
					Debug.Log ("IAP: price: " + Price.text);
					Debug.Log ("IAP: coins: " + Coins.text);

					gameObject.SetActive(true);
				}
			});
	}

	public void Buy()
	{
		Initialize();
		Debug.Log("Buying :" + Sku);
		purchaseService.TryPurchaseWithSku(Sku).Done(() =>
			{
				// Stop then Play restarts the effect from the beginning, even if a previous one is
				// still playing.
				Effect.Stop();
				Effect.Play();
			}).Fail(e =>
			{
				Debug.Log("SLUG3: Failed to purchase: " + Sku);
			});
	}
}
