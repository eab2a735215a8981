using System.Linq;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using Pathfinding;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class AITests
    {
        // The combat scene as loading it gives: two friendly and two enemy spawn points, then the encounter root.
        internal static CombatEncounter Skirmish()
        {
            TestHost.Boot();
            var asset = Resources.Load<SlugThreeCombatEncounter>("Data/CombatEncounter/FirstSkirmish");
            TestHost.Resolve<PendingCombatEncounter>().SetPendingEncounter(asset.GenerateRandomizedCombatEncounter());
            var root = TestHost.CombatSceneRoot();
            var encounter = root.AddComponent<CombatEncounter>();
            EngineLoop.RunFrames(3);
            EngineLoop.Exceptions.Clear();
            return encounter;
        }

        static AINavAgentController.AINavAgentLens Navigate(AICharacter ai)
        {
            var request = ai.GetComponent<AINavAgentController>().OverrideNavigation();
            EngineLoop.RunFrame();
            return request.Result;
        }

        // The friendly turn ends: the AI's round begins.
        static AICharacter AIRound(CombatEncounter encounter)
        {
            Object.FindObjectOfType<EndTurn>().DoEndTurn();
            EngineLoop.RunFrame();
            var ai = Object.FindObjectOfType<AICharacter>();
            ai.ResourceState.Refresh();
            return ai;
        }

        static BasicShotInfo Sling => Resources.Load<BasicShotInfo>("Data/BasicShotInfos/Sling");

        [Fact]
        public void AIPlansAShotAtAHostileInRange()
        {
            var ai = AIRound(Skirmish());
            var plan = ai.GetComponent<AIModule>().ComputePlan(Navigate(ai), Sling);

            Assert.True(plan.IsResolved(), plan.Error?.ToString() + string.Join("\n", EngineLoop.Exceptions));
            var shoot = Assert.IsType<AIModule.Shoot>(Assert.Single(plan.Result.Actions));
            Assert.IsType<KinematicFiringSolution>(shoot.Solution);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AIWithNothingLeftToDoOrNoNavmeshHasNoPlan()
        {
            var encounter = Skirmish();
            foreach (var friendly in Object.FindObjectsOfType<FriendlyCharacter>())
                friendly.transform.position += new Vector3(0, 0, 40);
            var ai = AIRound(encounter);
            var lens = Navigate(ai);
            var module = ai.GetComponent<AIModule>();

            var fling = module.ComputePlan(lens, Sling);
            EngineLoop.RunFrames(2);
            Assert.Equal("No nodes in nav graph", fling.Error.Message);

            ai.ResourceState.ModifyShots(-9);
            var evade = module.ComputePlan(lens, Sling, Sling);
            EngineLoop.RunFrames(2);
            Assert.Equal("No nodes in nav graph", evade.Error.Message);
            ai.ResourceState.ModifyMoves(-9);
            var none = module.ComputePlan(lens, Sling, Sling);
            Assert.Equal("no valid plans", none.Error.Message);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // Where to walk to shoot comes from the recast navmesh's cells, which the plain recast scan leaves empty.
        [Fact]
        public void WalkingAIOutOfRangeWithNoSampledCellsPlansNothing()
        {
            var encounter = Skirmish();
            foreach (var friendly in Object.FindObjectsOfType<FriendlyCharacter>())
                friendly.transform.position += new Vector3(0, 0, 40);
            var ai = AIRound(encounter);
            typeof(EnemyClassInfo).GetField("MoveStyle").SetValue(ai.EnemyClassInfo, EnemyClass.MovementStyle.NavAgent);
            var plan = ai.GetComponent<AIModule>().ComputePlan(Navigate(ai), Sling);
            EngineLoop.RunFrames(2);

            Assert.True(plan.IsResolved(), plan.Error?.ToString());
            Assert.Empty(plan.Result.Actions);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void NavAgentWalksAMultiNodePathWithItsForcesLocked()
        {
            var encounter = Skirmish();
            var ai = Object.FindObjectOfType<AICharacter>();
            var start = ai.transform.position;
            var graph = new PointGraph();
            var nodes = new[] { start, start + new Vector3(0, 0, 4), start + new Vector3(4, 0, 4), start + new Vector3(4, 0, 0) }
                .Select(p => graph.AddNode(new PointNode(AstarPath.active), (Int3)p)).ToArray();
            for (int i = 1; i < nodes.Length; i++)
            {
                nodes[i - 1].AddConnection(nodes[i], (uint)(nodes[i].position - nodes[i - 1].position).costMagnitude);
                nodes[i].AddConnection(nodes[i - 1], (uint)(nodes[i].position - nodes[i - 1].position).costMagnitude);
            }
            AstarPath.active.astarData.AddGraph(graph);
            AstarPath.active.Scan();
            var lens = Navigate(ai);
            var body = ai.GetComponent<Rigidbody>();
            Assert.True(ai.GetComponentInChildren<Seeker>().enabled);
            Assert.False(ai.GetComponentInChildren<NavmeshCut>().enabled);

            var plan = lens.CalculatePaths(new[] { start + new Vector3(4, 0, 1) });
            EngineLoop.RunFrame();
            Assert.Equal(4, plan.Result.Points.Count);
            var walked = new NavMeshPath { status = NavMeshPathStatus.PathComplete, corners = plan.Result.Points.ToArray() };
            Assert.Equal(12f, walked.GetPathLength(), 3);
            walked.status = NavMeshPathStatus.PathInvalid;
            Assert.Equal(0f, walked.GetPathLength());
            var move = lens.NavigateTo(start + new Vector3(4, 0, 0));
            EngineLoop.RunFrames(3);
            Assert.True(body.isKinematic);
            Assert.True(move.IsPending());
            for (int i = 0; i < 300 && move.IsPending(); i++) EngineLoop.RunFrame();

            Assert.True(move.IsResolved());
            Assert.False(body.isKinematic);
            Assert.True(Vector3.Distance(start + new Vector3(4, 0, 0), ai.transform.position) < 0.01f);
            lens.Finish();
            EngineLoop.RunFrame();
            Assert.False(ai.GetComponentInChildren<Seeker>().enabled);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
