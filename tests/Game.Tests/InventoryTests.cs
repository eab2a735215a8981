using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class InventoryTests
    {
        [Fact]
        public void TheDataServicesResolveFromTheirAssets()
        {
            TestHost.Boot();

            Assert.NotNull(TestHost.Resolve<PlayerInventory>());
            Assert.NotNull(TestHost.Resolve<PlayerInformationService>());
            Assert.NotNull(TestHost.Resolve<WorldConstants>());
            Assert.NotNull(TestHost.Resolve<GameConstants>());
            Assert.NotNull(TestHost.Resolve<InterfaceConstants>());
            Assert.NotNull(TestHost.Resolve<SlugInfoDatabase>());
            Assert.NotNull(TestHost.Resolve<WorldGraphSceneDatabase>());
            Assert.NotNull(TestHost.Resolve<WorldGraphStoryDatabase>());
            Assert.NotNull(TestHost.Resolve<WGStoryManager>());
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
