using System.Collections.Generic;
using System.Linq;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.Promise;
using FluffyUnderware.Curvy;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class PhysicsZoneTests
    {
        public PhysicsZoneTests()
        {
            TestHost.Boot();
        }

        static List<PhysicsZoneHandlerEventInfo<T>> Record<T>(PhysicsZoneHandlerBase<Collider, Collision, T> zone) where T : class
        {
            var entered = new List<PhysicsZoneHandlerEventInfo<T>>();
            zone.OnPlayerEnteredZone += entered.Add;
            return entered;
        }

        // A body with a reach collider falls through a zone onto the ground: the zone's listeners see it enter once
        // by each collider or once as a rig, and let it go when it has fallen through; the ground's listener holds the landing.
        [Fact]
        public void ZoneListenersFollowABodyFallingThroughThemOntoTheGround()
        {
            var ground = new GameObject("ground").AddComponent<BoxCollider>();
            ground.size = new Vector3(10, 1, 10);
            ground.transform.position = new Vector3(0, -0.5f, 0);
            var landing = ground.gameObject.AddComponent<PhysicsContactListener3D>();
            var zone = new GameObject("zone").AddComponent<BoxCollider>();
            zone.isTrigger = true;
            zone.size = new Vector3(1, 2, 1);
            zone.transform.position = new Vector3(0, 4, 0);
            var listener = zone.gameObject.AddComponent<PhysicsContactListener3D>();
            var sensor = zone.gameObject.AddComponent<PhysicsRigContactSensor>();
            var player = new GameObject("player", typeof(CombatActor), typeof(Rigidbody), typeof(SphereCollider));
            player.transform.position = new Vector3(0, 6, 0);
            var rig = player.AddComponent<PhysicsRig>();
            var reach = new GameObject("reach").AddComponent<SphereCollider>();
            reach.transform.SetParent(player.transform, false);
            reach.radius = 0.8f;
            var entered = Record(listener);
            var landed = Record(landing);
            var contacts = new List<IPromise>();
            var wrapper = new ValidContactListWrapper<PhysicsRig>(sensor);
            wrapper.OnNewContact += (r, p) => { Assert.Same(rig, r); contacts.Add(p); };
            new TargetDesignatorPhysicsRigFallback(sensor).OnNewContact += (r, p) => contacts.Add(p);

            EngineLoop.RunFrames(25);
            Assert.Equal(new Collider[] { player.GetComponent<Collider>(), reach }, entered.Select(e => e.Object).OrderBy(c => c.name == "reach"));
            Assert.Equal(2, contacts.Count);
            var listed = new List<PhysicsRig>();
            wrapper.ListValidContacts(listed);
            Assert.Same(rig, listed.Single());
            Assert.True(contacts.Concat(entered.Select(e => e.ContactPromise)).All(p => p.IsPending()));
            EngineLoop.RunFrames(45);
            Assert.False(contacts.Concat(entered.Select(e => e.ContactPromise)).Any(p => p.IsPending()));
            Assert.Same(reach, landed.Single().Object);
            var payloads = new List<Collision>();
            landing.ListCollisionInfo(reach, payloads);
            Assert.Same(reach, payloads.Single().collider);
            landing.enabled = false;
            Assert.False(landed[0].ContactPromise.IsPending());
            landing.enabled = true; // the body still lies there: one new touch, held while it lies
            EngineLoop.RunFrames(10);
            Assert.Equal(2, landed.Count);
            Assert.True(landed[1].ContactPromise.IsPending());
            Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));
        }

        // The combat scene's root as loading the scene gives it, its ground targetable and its spawn points a little above
        // it, the second friendly one beside the first rather than in the enemies' line; the friendly slingers it spawns.
        internal static CombatEncounter CombatScene(List<FriendlyCharacter> friendlies, params GameObject[] sceneObjects)
        {
            var root = TestHost.CombatSceneRoot();
            root.GetComponentInChildren<BoxCollider>().gameObject.AddComponent<TargetableTerrain>();
            var points = root.GetComponentsInChildren<PlayerSpawnPoint>();
            points[1].transform.position = new Vector3(0, 0, 3);
            foreach (var point in points) point.transform.position += new Vector3(0, 0.5f, 0);
            foreach (var o in sceneObjects) o.transform.SetParent(root.transform);
            TestHost.Resolve<PendingCombatEncounter>().SetPendingEncounter(Resources.Load<SlugThreeCombatEncounter>("Data/CombatEncounter/FirstSkirmish").GenerateRandomizedCombatEncounter());
            var encounter = root.AddComponent<CombatEncounter>();
            EngineLoop.RunFrames(3);
            encounter.InjectResolveType<CombatState>().ListFriendlyCharacters(friendlies);
            return encounter;
        }

        // A trap zone over both friendly spawn points: the designator picks one of the two slingers for the listeners, and
        // the other once an explosion has blown the first out of the zone.
        [Fact]
        public void TargetDesignatorPicksTheFirstRigInItsZoneForTheListeners()
        {
            var zone = new GameObject("zone");
            var box = zone.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(2, 2, 5);
            zone.transform.position = new Vector3(0, 0.5f, 1.5f);
            var designator = zone.AddComponent<TargetDesignator>();
            zone.AddComponent<ListenForCollisionWithPlayer>();
            var tutorial = zone.AddComponent<ListenForCollisionWithPlayerTutorial>();
            var touch = zone.AddComponent<ListenForPlayerTouch>();
            var lamp = new GameObject("lamp");
            lamp.SetActive(false);
            var enable = zone.AddComponent<EnableComponentOnAction>();
            enable.Object = lamp;
            enable.RevertOnExit = true;
            int dispatched = 0;
            zone.AddComponent<OnActionDispatchEvent>().ToDispatch.AddListener(() => dispatched++);
            var friendlies = new List<FriendlyCharacter>();
            var encounter = CombatScene(friendlies, zone);

            Assert.Equal(3, dispatched);
            Assert.True(lamp.activeSelf);
            var targets = new List<PhysicsRig>();
            ((IValidContactList<PhysicsRig>)designator).ListValidContacts(targets);
            var first = targets.Single();
            var second = friendlies.Select(f => f.Rig).Single(r => r != first);
            var blast = new GameObject("Blast").AddComponent<SphereCollider>();
            blast.transform.SetParent(encounter.transform);
            blast.isTrigger = true;
            blast.radius = 1;
            blast.transform.position = first.transform.position + new Vector3(-1, 0, 0);
            blast.gameObject.AddComponent<Explosion>().ImpulseOnCollide = 8;
            EngineLoop.RunFrames(30);
            Assert.Equal(6, dispatched);
            Assert.True(lamp.activeSelf);
            Assert.Same(second, tutorial.physicObjs.Single());
            Assert.Same(second, touch.physicObjs.Single());
            Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));
        }

        // A designator of one target that ignores its shot's origin, over a slinger that is the origin and then over the
        // other too: it takes the other; once the shot has no origin it takes the slinger it had ignored, finishing the
        // other's contact, and tells of each change, its going too.
        [Fact]
        public void TargetDesignatorFinishesTheTargetItDropsAndTellsOfChanges()
        {
            var friendlies = new List<FriendlyCharacter>();
            var encounter = CombatScene(friendlies);
            var origin = friendlies[0].Rig;
            var other = friendlies[1].Rig;
            var zone = new GameObject("zone");
            zone.transform.SetParent(encounter.transform);
            zone.transform.position = Vector3.up * 9;
            var box = zone.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(2, 2, 2);
            var shot = zone.AddComponent<ShotOriginComponent>();
            shot.Origin = origin.InjectResolveType<IShotTarget>();
            var designator = zone.AddComponent<TargetDesignator>();
            typeof(TargetDesignator).GetField("IgnoreShooter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(designator, true);
            var contacts = new Dictionary<PhysicsRig, IPromise>();
            ((IValidContactList<PhysicsRig>)designator).OnNewContact += (r, p) => contacts[r] = p;
            int changes = 0;
            designator.OnTargetsChanged += () => changes++;
            EngineLoop.RunFrames(2);
            zone.transform.position = origin.transform.position;
            EngineLoop.RunFrames(2);
            Assert.Empty(contacts);
            box.size = new Vector3(2, 2, 8);
            EngineLoop.RunFrames(2);
            Assert.Equal(new[] { other }, contacts.Keys);
            Assert.Equal(1, changes);

            shot.Origin = null;
            EngineLoop.RunFrames(2);
            Assert.True(contacts[origin].IsPending());
            Assert.False(contacts[other].IsPending());
            Assert.Equal(2, changes);
            designator.enabled = false;
            Assert.False(contacts[origin].IsPending());
            Assert.Equal(3, changes);
            Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));
        }

        // The world player standing in a door of the map: the door's listeners hear it.
        [Fact]
        public void WorldPlayerContactsReachTheMapsListeners()
        {
            SceneManager.LoadScene("WorldGraph");
            EngineLoop.RunFrame();
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            new GameObject("Curvy").AddComponent<CurvyGlobalManager>();
            var spline = new GameObject("Path", typeof(CurvySpline), typeof(WorldGraphPathSpline));
            var waypoint = new GameObject("Waypoint").AddComponent<WorldGraphWaypoint>();
            for (int i = 0; i < 2; i++)
            {
                var cp = new GameObject("CP").AddComponent<CurvySplineSegment>();
                cp.transform.SetParent(spline.transform);
                cp.transform.position = new Vector3(5f * i, 0f, 0f);
                waypoint.Location = waypoint.Location ?? cp;
            }
            waypoint.GraphNodeID = Resources.Load<IDWorldGraphNode>("Data/WorldGraphNodes/StartWaypoint");
            var graph = new GameObject("WorldGraph").AddComponent<WorldGraph>();
            var door = new GameObject("door");
            door.transform.SetParent(graph.transform);
            door.AddComponent<BoxCollider>().isTrigger = true;
            door.AddComponent<ListenForCollisionWithWorldPlayer>();
            int dispatched = 0;
            door.AddComponent<OnActionDispatchEvent>().ToDispatch.AddListener(() => dispatched++);
            EngineLoop.RunFrames(3);

            Assert.Equal(1, dispatched);
            Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));
        }

        [Fact]
        public void LayerMaskIncludesObjectsOnItsLayers()
        {
            var top = new GameObject("top") { layer = 31 };
            Assert.True(((LayerMask)(1 << 31)).Includes(top));
            Assert.False(((LayerMask)(1 << 30)).Includes(top));
        }

        [Fact]
        public void PhysicsUtilityAveragesContactsAndMovesBodies()
        {
            var hit = new Collision { contacts = new[] { new ContactPoint { point = new Vector3(0, 0, 0), normal = Vector3.up }, new ContactPoint { point = new Vector3(2, 4, 0), normal = Vector3.right } } };
            Assert.Equal(new Vector3(1, 2, 0), PhysicsUtility.AverageLocation(hit));
            Assert.Equal(new Vector3(1, 1, 0).normalized, PhysicsUtility.AverageNormals(hit));
            var hit2 = new Collision2D { contacts = new[] { new ContactPoint2D { point = new Vector2(1, 1), normal = Vector2.up }, new ContactPoint2D { point = new Vector2(3, 1), normal = Vector2.up } } };
            Assert.Equal(new Vector2(2, 1), PhysicsUtility.AverageLocation(hit2));
            Assert.Equal(Vector2.up, PhysicsUtility.AverageNormals(hit2));

            var body = new GameObject("body").AddComponent<Rigidbody2D>();
            PhysicsUtility.MoveRigidBody2D(body, new PhysicsUtility.MoveRigidBody2DInfo(new Vector2(1, 0), 90f, 100f, 0.5f));
            Assert.Equal(new Vector2(2, 0), body.velocity);
            Assert.Equal(90f, body.rotation, 3);
            PhysicsUtility.MoveRigidBody2D(body, new PhysicsUtility.MoveRigidBody2DInfo(new Vector2(1, 0), 100f, 100f, 0.5f));
            Assert.Equal(20f, body.angularVelocity, 3);
            PhysicsUtility.MoveRigidBody2D(body, new PhysicsUtility.MoveRigidBody2DInfo(new Vector2(100, 0), 0f, 10f, 0.5f));
            Assert.Equal(new Vector2(100, 0), body.position);
        }
    }
}
