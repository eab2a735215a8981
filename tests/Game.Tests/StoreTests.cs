using System;
using System.Collections.Generic;
using System.Linq;
using DALRARA.SwitchBlade.IAP;
using DALRARA.SwitchBlade.Util.Promise;
using OnePF;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class StoreTests : IDisposable
    {
        const string Sku1000 = "com.cyvetro.slugthree.coins_1000", Sku3000 = "com.cyvetro.slugthree.coins_3000";
        readonly List<string> logs = new List<string>();
        readonly PlayerInventory inventory;

        public StoreTests()
        {
            TestHost.Boot();
            Application.logMessageReceived += Log;
            inventory = TestHost.Resolve<PlayerInventory>();
        }

        public void Dispose()
        {
            Application.logMessageReceived -= Log;
            OpenIAB.Pays = false;
            OpenIAB.Prices.Clear();
        }

        void Log(string message, string stack, LogType type) { logs.Add(message); }

        static void PriceAll(bool pays)
        {
            OpenIAB.Pays = pays;
            foreach (var sku in new PurchaseMap().AllAvailablePurchaseSkus) OpenIAB.Prices[sku] = "$" + sku.Length;
        }

        // The store button's holder opens the IAP store screen, as the camp scene does.
        static IAPStore OpenStore()
        {
            var opener = new GameObject("StoreButton").AddComponent<BeginIAPPopupProcedure>();
            EngineLoop.RunFrame();
            opener.Show();
            EngineLoop.RunFrames(10);
            return TestHost.Resolve<IAPStore>();
        }

        [Fact]
        public void BuyingCoinsIsRefusedUnpaidAndCreditsThePurchasedSkuWhenTheStorePays()
        {
            PriceAll(true);
            var node = OpenStore().GetComponentsInChildren<PurchaseNode>().First(n => n.Sku == Sku3000);
            OpenIAB.Pays = false;
            TestHost.Tap(node.gameObject);
            EngineLoop.RunFrames(10);
            Assert.Equal(0, inventory.CoinBalance);
            Assert.Contains("SLUG3: Failed to purchase: " + Sku3000, logs);

            OpenIAB.Pays = true;
            TestHost.Tap(node.gameObject);
            EngineLoop.RunFrames(10);
            Assert.Equal(3000, inventory.CoinBalance);
            Assert.Contains(logs, l => l.Contains("economy.source.in_app_purchase") && l.Contains("\"value\":3000") && l.Contains("\"coin_balance\":3000"));
            Assert.Equal(Sku3000, AppsFlyer.Events.Last().Value["af_content_id"]);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheStoreShowsEachSkuWithItsPriceAndCoinsOnlyOnceTheStoreAnswers()
        {
            PriceAll(true);
            var opener = new GameObject("StoreButton").AddComponent<BeginIAPPopupProcedure>();
            EngineLoop.RunFrame();
            opener.Show();
            EngineLoop.RunFrame();
            var store = TestHost.Resolve<IAPStore>();
            Assert.Empty(store.GetComponentsInChildren<PurchaseNode>());
            EngineLoop.RunFrames(10);
            var shown = store.GetComponentsInChildren<PurchaseNode>();
            Assert.Equal(4, shown.Length);
            var node = shown.First(n => n.Sku == Sku1000);
            Assert.Equal("1000", node.Coins.text);
            Assert.Equal("$" + Sku1000.Length, node.Price.text);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheStoreClosesItselfWhenBillingCannotGivePrices()
        {
            Assert.False(OpenStore());

            PriceAll(true);
            OpenIAB.Prices.Remove(Sku3000);
            var service = TestHost.Resolve<IPurchaseInformationService>();
            var info = service.InfoForSkus(new[] { Sku1000, Sku3000 });
            EngineLoop.RunFrames(10);
            Assert.Contains("'" + Sku3000 + "' in app store", info.Error.Message);
            Assert.True(service.InfoForSkus(new[] { "com.unknown" }).IsRejected());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void PurchasesAreServedOneAfterAnother()
        {
            OpenIAB.Pays = true;
            var service = TestHost.Resolve<IPurchaseService>();
            var done = new List<string>();
            service.TryPurchaseWithSku(Sku1000).Done(() => done.Add(Sku1000));
            service.TryPurchaseWithSku(Sku3000).Done(() => done.Add(Sku3000));
            EngineLoop.RunFrames(10);
            Assert.Equal(new[] { Sku1000, Sku3000 }, done);
            Assert.Equal(4000, inventory.CoinBalance);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void BillingThatDoesNotAnswerIn10SecondsMeansNoInternetAndALateAnswerIsIgnored()
        {
            OpenIAB.Pays = true;
            var service = TestHost.Resolve<IPurchaseService>();
            EngineLoop.RunFrames(3);
            OpenIAB.EventManager.gameObject.SetActive(false);
            var purchase = service.TryPurchaseWithSku(Sku1000);
            EngineLoop.RunFrames(9 * 60);
            Assert.True(purchase.IsPending());
            EngineLoop.RunFrames(60);
            Assert.IsType<NoInternetException>(purchase.Error);

            OpenIAB.EventManager.gameObject.SetActive(true);
            EngineLoop.RunFrame();
            Assert.Empty(EngineLoop.Exceptions);
            var retry = service.TryPurchaseWithSku(Sku1000);
            EngineLoop.RunFrames(10);
            Assert.True(retry.IsResolved());
            Assert.Equal(1000, inventory.CoinBalance);
        }

        [Fact]
        public void AStoreAnswerArrivingAfterTheServiceWasDisabledIsIgnored()
        {
            OpenIAB.Pays = true;
            var service = (OpenIABPurchaseService)TestHost.Resolve<IPurchaseService>();
            var purchase = service.TryPurchaseWithSku(Sku1000);
            while (logs.Count(l => l == "Binding OpenIAB!") < 2) EngineLoop.RunFrame();
            OpenIAB.Pays = false;
            while (!logs.Contains("Purchasing Sku '" + Sku1000 + "'!")) EngineLoop.RunFrame();
            service.enabled = false;
            service.enabled = true;
            EngineLoop.RunFrames(3);
            Assert.Equal("Canceled!", purchase.Error.Message);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheOfflineStoreUnlocksAndCreditsAfterItsPurchaseDelay()
        {
            var offline = OfflinePurchaseService.Instance;
            var purchase = offline.TryPurchaseWithSku(Sku1000);
            EngineLoop.RunFrames(110);
            Assert.True(purchase.IsPending());
            EngineLoop.RunFrames(20);
            Assert.True(purchase.IsResolved());
            Assert.Equal(1000, inventory.CoinBalance);
            Assert.True(offline.IsSkuPurchasedInLocalCache(Sku1000));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheOfflineStoreListsAfterItsListDelayAndRestoresOrRefusesOnRequest()
        {
            var offline = OfflinePurchaseService.Instance;
            offline.UnlockedSkus.Add(Sku1000);
            offline.RestorableSkus.Add(Sku3000);
            var info = offline.InfoForSkus(new[] { Sku1000, Sku3000 });
            var restore = offline.TryRestorePurchases();
            offline.AllowPurchase = false;
            var refused = offline.TryPurchaseWithSku(Sku1000);
            EngineLoop.RunFrames(3 * 60);
            Assert.True(info.IsPending());
            Assert.IsType<Exception>(refused.Error);
            EngineLoop.RunFrames(70);
            Assert.Equal(new[] { true, false }, info.Result.Select(i => i.IsPurchased));
            Assert.All(info.Result, i => Assert.Equal("~UNLOCK", i.Price));
            Assert.Equal(new[] { Sku3000 }, restore.Result);
            Assert.True(offline.IsSkuPurchasedInLocalCache(Sku3000));
            Assert.Equal(0, inventory.CoinBalance);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
