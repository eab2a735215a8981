using System.Linq;
using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ScreenTests
    {
        [Fact]
        public void SlugSelectButtonAddsBackEntryAndLoadsScene()
        {
            TestHost.Boot();
            var proc = new GameObject("Button").AddComponent<BeginSlugSelectProcedure>();
            proc.LoadSlugSelect();
            var ls = (LoadingScreen)TestHost.Resolve<ILoadingScreen>();
            for (int i = 0; i < 60; i++) { EngineLoop.RunFrame(0.05f); System.Console.Error.WriteLine(i + " " + SceneManager.GetActiveScene().name + " " + ls.screen.alpha + " " + ls.IsDisplayingLoadScreen + " " + ls.screen.gameObject.activeSelf); }
            Assert.Empty(EngineLoop.Exceptions);
            Assert.Equal("SlugSelection", SceneManager.GetActiveScene().name);
        }
    }
}
