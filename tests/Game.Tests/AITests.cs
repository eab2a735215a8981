using DALRARA.SwitchBlade;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class AITests
    {
        // The combat scene as loading it gives: the ground and walls, two friendly spawn points (moved by `away`) and two enemy
        // ones, then the encounter root.
        internal static CombatEncounter Skirmish(string name = "FirstSkirmish", Vector3 away = default, params Bounds[] walls) => Skirmish(null, name, away, walls);

        internal static CombatEncounter Skirmish(System.Action<GameObject> scene, string name = "FirstSkirmish", Vector3 away = default, params Bounds[] walls)
        {
            TestHost.Boot();
            var asset = Resources.Load<SlugThreeCombatEncounter>("Data/CombatEncounter/" + name);
            TestHost.Resolve<PendingCombatEncounter>().SetPendingEncounter(asset.GenerateRandomizedCombatEncounter());
            var root = TestHost.CombatSceneRoot();
            foreach (var point in root.GetComponentsInChildren<PlayerSpawnPoint>().Where(p => p.IsFriendlySpawnPoint))
                point.transform.position += away;
            foreach (var bounds in walls)
            {
                var wall = new GameObject("Wall").AddComponent<BoxCollider>();
                wall.transform.SetParent(root.transform);
                wall.transform.position = bounds.center;
                wall.size = bounds.size;
            }
            scene?.Invoke(root);
            var encounter = root.AddComponent<CombatEncounter>();
            EngineLoop.RunFrames(3);
            EngineLoop.Exceptions.Clear();
            return encounter;
        }

        // The friendly turn ends: the AI's round begins.
        static AICharacter AIRound()
        {
            TestHost.Tap(Object.FindObjectOfType<EndTurn>().gameObject);
            return Object.FindObjectOfType<AICharacter>();
        }

        static float Nearest(Vector3 position) => Object.FindObjectsOfType<FriendlyCharacter>().Min(f => Vector3.Distance(f.transform.position, position));

        [Fact]
        public void AIPlansAShotAtAHostileInRange()
        {
            Skirmish();
            var ai = AIRound();
            var start = ai.transform.position;
            EngineLoop.RunFrame();
            var shot = Object.FindObjectOfType<KinematicSpawnableShot>().transform;
            var before = Nearest(shot.position);
            EngineLoop.RunFrames(5);

            Assert.True(Nearest(shot.position) < before);
            Assert.Equal(start.x, ai.transform.position.x);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // Out of range, the flinging AI slides round the wall in its way to a spot on the navmesh from which it shoots.
        [Fact]
        public void FlingingAIOutOfRangeSlidesRoundAWallAndShoots()
        {
            Skirmish(away: new Vector3(0f, 0f, 15f), walls: new Bounds(new Vector3(6f, 1f, 3f), new Vector3(4f, 2f, 0.5f)));
            var ai = AIRound();
            EngineLoop.RunFrames(300);

            Assert.True(ai.transform.position.z > 3.25f);
            Assert.Equal(0, ai.ResourceState.RemainingMoves);
            Assert.Equal(0, ai.ResourceState.RemainingShots);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // Out of range, the walking AI's agent walks the navmesh's path through a door in the wall with its forces locked, then shoots.
        [Fact]
        public void NavAgentWalksAMultiNodePathWithItsForcesLocked()
        {
            Skirmish("StalkerAmbush", new Vector3(6f, 0f, 15f),
                new Bounds(new Vector3(-3f, 1f, 3f), new Vector3(19f, 2f, 0.5f)), new Bounds(new Vector3(14.25f, 1f, 3f), new Vector3(11.5f, 2f, 0.5f)));
            var ai = AIRound();
            var body = ai.GetComponent<Rigidbody>();
            var walked = new List<Vector3>();
            for (int i = 0; i < 300; i++, EngineLoop.RunFrame())
                if (body.isKinematic) walked.Add(ai.transform.position);

            Assert.Contains(walked, p => p.z > 3.25f);
            Assert.DoesNotContain(walked, p => Physics.CheckSphere(p, 0.45f, 1));
            Assert.False(body.isKinematic);
            Assert.Equal(0, ai.ResourceState.RemainingShots);
            Assert.False(ai.GetComponentInChildren<Seeker>().enabled);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // In range, the AI shoots, then flings itself to the edge of its hostiles' sling reach (12) with the moves it has left, at the
        // spot out of reach that is nearest to them all.
        [Fact]
        public void AIThatHasShotMovesOutOfReach()
        {
            Skirmish("StalkerAmbush");
            var ai = AIRound();
            EngineLoop.RunFrames(200);

            Assert.Equal(0, ai.ResourceState.RemainingShots);
            Assert.Equal(0, ai.ResourceState.RemainingMoves);
            Assert.True(Nearest(ai.transform.position) > 11.5f); // its slide, stepped, ends a little short of the projected one
            Assert.True(Object.FindObjectsOfType<FriendlyCharacter>().Sum(f => Vector3.Distance(f.transform.position, ai.transform.position)) < 25.75f); // 24 at best, out to their side
            Assert.Empty(EngineLoop.Exceptions);
        }

        // A bandit whose death has begun, still sliding from the blow, takes no turn.
        [Fact]
        public void ADyingAIDoesNotAct()
        {
            Skirmish();
            var ai = Object.FindObjectOfType<AICharacter>();
            var hp = ai.InjectResolveType<IPhysicalHPModule>();
            hp.DoDamage(ai.InjectResolveType<HPModule>().RemainingHits, new Vector3(0f, 0f, 8f));
            AIRound();
            EngineLoop.RunFrames(30);
            Assert.Equal(ai.ResourceState.MaxShots, ai.ResourceState.RemainingShots);
        }
    }
}
