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

        [Fact]
        public void ContactListenerGivesOneEnteredEventPerObjectAndResolvesItAfterItLeaves()
        {
            var zone = new GameObject("zone").AddComponent<PhysicsContactListener3D>();
            var entered = Record(zone);
            var ball = new GameObject("ball").AddComponent<SphereCollider>();
            ball.gameObject.AddComponent<Rigidbody>();

            zone.SendMessage("OnTriggerEnter", ball);
            zone.SendMessage("OnTriggerEnter", ball);
            Assert.Single(entered);
            Assert.Same(ball, entered[0].Object);
            EngineLoop.RunFrame();
            zone.SendMessage("OnTriggerStay", ball);
            EngineLoop.RunFrame();
            Assert.True(entered[0].ContactPromise.IsPending());
            var touching = new List<Collider>();
            zone.ListPlayersTouching(touching);
            Assert.Same(ball, touching.Single());

            zone.SendMessage("OnTriggerExit", ball);
            EngineLoop.RunFrame();
            Assert.False(entered[0].ContactPromise.IsPending());
            zone.ListPlayersTouching(touching);
            Assert.Empty(touching);

            var wall = new GameObject("wall").AddComponent<BoxCollider>();
            var hit = new Collision { collider = wall };
            zone.SendMessage("OnCollisionEnter", hit);
            var payloads = new List<Collision>();
            zone.ListCollisionInfo(wall, payloads);
            Assert.Same(hit, payloads.Single());
            EngineLoop.RunFrames(2);
            Assert.False(entered[1].ContactPromise.IsPending());

            zone.SendMessage("OnCollisionEnter", hit);
            zone.enabled = false;
            Assert.False(entered[2].ContactPromise.IsPending());
            zone.SendMessage("OnTriggerEnter", ball);
            zone.SendMessage("OnTriggerExit", wall);
            Assert.Equal(3, entered.Count);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TwoDimensionalListenerTracksTriggersAndCollisions()
        {
            var zone = new GameObject("zone").AddComponent<PhysicsContactListener2D>();
            var entered = new List<PhysicsZoneHandlerEventInfo<Collider2D>>();
            zone.OnPlayerEnteredZone += entered.Add;
            var coin = new GameObject("coin").AddComponent<Collider2D>();
            zone.SendMessage("OnTriggerEnter2D", coin);
            zone.SendMessage("OnCollisionEnter2D", new Collision2D { collider = coin });
            Assert.Single(entered);
            var touching = new List<Collider2D>();
            zone.ListPlayersTouching(touching);
            Assert.Same(coin, touching.Single());
            zone.SendMessage("OnTriggerExit2D", coin);
            EngineLoop.RunFrame();
            Assert.False(entered[0].ContactPromise.IsPending());
        }

        [Fact]
        public void RigSensorCountsARigOnceAcrossItsColliders()
        {
            var player = new GameObject("player");
            player.AddComponent<CombatActor>();
            player.AddComponent<Rigidbody>();
            var rig = player.AddComponent<PhysicsRig>();
            var body = player.AddComponent<SphereCollider>();
            var reach = new GameObject("reach").AddComponent<SphereCollider>();
            reach.transform.SetParent(player.transform);
            var sensor = new GameObject("sensor").AddComponent<PhysicsRigContactSensor>();
            var wrapper = new ValidContactListWrapper<PhysicsRig>(sensor);
            var fallback = new TargetDesignatorPhysicsRigFallback(sensor);
            var contacts = new List<IPromise>();
            wrapper.OnNewContact += (r, p) => { Assert.Same(rig, r); contacts.Add(p); };
            fallback.OnNewContact += (r, p) => contacts.Add(p);

            sensor.SendMessage("OnTriggerEnter", body);
            sensor.SendMessage("OnCollisionEnter", new Collision { collider = reach });
            Assert.Equal(2, contacts.Count);
            var listed = new List<PhysicsRig>();
            wrapper.ListValidContacts(listed);
            Assert.Same(rig, listed.Single());
            fallback.ListValidContacts(listed);
            Assert.Same(rig, listed.Single());

            sensor.SendMessage("OnTriggerExit", body);
            EngineLoop.RunFrame();
            sensor.SendMessage("OnCollisionStay", new Collision { collider = reach });
            EngineLoop.RunFrame();
            Assert.True(contacts[0].IsPending());
            EngineLoop.RunFrame();
            Assert.False(contacts[0].IsPending());
            Assert.False(contacts[1].IsPending());
            Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));
        }

        // The combat scene's root with its spawn points, as loading the scene gives it; the friendly slingers it spawns.
        internal static CombatEncounter CombatScene(List<FriendlyCharacter> friendlies, params GameObject[] sceneObjects)
        {
            var root = TestHost.CombatSceneRoot();
            foreach (var o in sceneObjects) o.transform.SetParent(root.transform);
            TestHost.Resolve<PendingCombatEncounter>().SetPendingEncounter(Resources.Load<SlugThreeCombatEncounter>("Data/CombatEncounter/FirstSkirmish").GenerateRandomizedCombatEncounter());
            var encounter = root.AddComponent<CombatEncounter>();
            EngineLoop.RunFrames(3);
            encounter.InjectResolveType<CombatState>().ListFriendlyCharacters(friendlies);
            return encounter;
        }

        [Fact]
        public void TargetDesignatorPicksTheFirstRigInItsZoneForTheListeners()
        {
            var zone = new GameObject("zone");
            zone.AddComponent<BoxCollider>();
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
            CombatScene(friendlies, zone);
            var sensor = zone.GetComponent<PhysicsRigContactSensor>();

            sensor.SendMessage("OnTriggerEnter", friendlies[0].Rig.GetComponent<Collider>());
            sensor.SendMessage("OnTriggerEnter", friendlies[1].Rig.GetComponent<Collider>());
            Assert.Equal(3, dispatched);
            Assert.True(lamp.activeSelf);
            var targets = new List<PhysicsRig>();
            ((IValidContactList<PhysicsRig>)designator).ListValidContacts(targets);
            Assert.Same(friendlies[0].Rig, targets.Single());

            sensor.SendMessage("OnTriggerStay", friendlies[1].Rig.GetComponent<Collider>());
            sensor.SendMessage("OnTriggerExit", friendlies[0].Rig.GetComponent<Collider>());
            EngineLoop.RunFrame();
            Assert.Equal(6, dispatched);
            Assert.True(lamp.activeSelf);
            Assert.Same(friendlies[1].Rig, tutorial.physicObjs.Single());
            Assert.Same(friendlies[1].Rig, touch.physicObjs.Single());
            EngineLoop.RunFrames(2);
            Assert.False(lamp.activeSelf);
            Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));
        }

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
            door.AddComponent<BoxCollider>();
            door.AddComponent<ListenForCollisionWithWorldPlayer>();
            int dispatched = 0;
            door.AddComponent<OnActionDispatchEvent>().ToDispatch.AddListener(() => dispatched++);
            EngineLoop.RunFrames(3);

            var player = Object.FindObjectOfType<WorldPlayerCharacter>().GetComponent<Collider>();
            door.GetComponent<WorldCharacterContactSensor>().SendMessage("OnTriggerEnter", player);
            Assert.Equal(1, dispatched);
            Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));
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
