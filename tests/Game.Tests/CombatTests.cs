using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class CombatTests
    {
        static CombatEncounter StartFight(CombatEncounterInfo info = null)
        {
            TestHost.Boot();
            TestHost.Resolve<PendingCombatEncounter>().SetPendingEncounter(info);
            var encounter = new GameObject("CombatEncounter").AddComponent<CombatEncounter>();
            EngineLoop.RunFrames(3);
            return encounter;
        }

        [Fact]
        public void StartingAFightBeginsCombat()
        {
            var encounter = StartFight();
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
