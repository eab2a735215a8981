using System;
using System.Collections.Generic;
using DALRARA.SwitchBlade.IAP;
using DALRARA.SwitchBlade.Util.Promise;
using OnePF;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class StoreTests
    {
        [Fact]
        public void Explore()
        {
            TestHost.Boot();
            var inv = TestHost.Resolve<PlayerInventory>();
            var svc = TestHost.Resolve<IPurchaseService>();
            int before = inv.CoinBalance;
            var p = svc.TryPurchaseWithSku("com.cyvetro.slugthree.coins_1000");
            EngineLoop.RunFrames(5);
            Console.WriteLine("unpaid: pending=" + p.IsPending() + " rejected=" + p.IsRejected() + " coins " + before + "->" + inv.CoinBalance);
            OpenIAB.Pays = true;
            try {
                var q = svc.TryPurchaseWithSku("com.cyvetro.slugthree.coins_1000");
                EngineLoop.RunFrames(5);
                Console.WriteLine("paid: pending=" + q.IsPending() + " rejected=" + q.IsRejected() + " coins " + before + "->" + inv.CoinBalance);
            } finally { OpenIAB.Pays = false; }
            foreach (var e in EngineLoop.Exceptions) Console.WriteLine("EXC " + e);
        }
    }
}
