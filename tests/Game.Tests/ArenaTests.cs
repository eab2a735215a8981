using System.Collections.Generic;
using System.Linq;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ArenaTests
    {
        static T Zone<T>(Component encounter, Vector3 at, float radius) where T : Component
        {
            var zone = ShotTests.Under<SphereCollider>(encounter, typeof(T).Name);
            zone.isTrigger = true;
            zone.radius = radius;
            zone.transform.position = at;
            return zone.gameObject.AddComponent<T>();
        }

        // The arena as loading its scene gives it, holding the given scene objects; its friendly slingers stand on the ground.
        static CombatEncounter Arena(List<FriendlyCharacter> friendlies, params GameObject[] sceneObjects)
        {
            TestHost.Boot();
            return PhysicsZoneTests.CombatScene(friendlies, sceneObjects);
        }

        static PhysicsRig FloatingRig(Component encounter, Vector3 at)
        {
            var rig = ShotTests.Rig(encounter, at);
            rig.GetComponent<Rigidbody>().useGravity = false;
            return rig;
        }

        [Fact]
        public void ForceEmitterPushesCharactersInsideItsZone()
        {
            var friendlies = new List<FriendlyCharacter>();
            var encounter = Arena(friendlies);
            var inside = friendlies[0].Rig;
            var emitter = Zone<ForceEmitter>(encounter, inside.transform.position + Vector3.left, 1.5f);
            emitter.effectiveRadius = 2;
            emitter.emitMode = ForceEmitMode.AbsoluteDirection;
            emitter.emissionType = ForceEmissionType.Acceleration;
            EngineLoop.RunFrames(2);

            var touching = new List<PhysicsRig>();
            emitter.GetComponent<PhysicsRigContactSensor>().ListPlayersTouching(touching);
            Assert.Equal(new[] { inside }, touching);
            Assert.True(inside.CurrentVelocity.z > 0);
            Assert.Equal(0f, inside.CurrentVelocity.x);
            Assert.Equal(0f, friendlies[1].Rig.CurrentVelocity.z);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ExplosionKnocksBackWhatEntersThenLingersOut()
        {
            var encounter = ShotTests.Fight();
            var state = encounter.InjectResolveType<CombatState>();
            var explosion = Zone<Explosion>(encounter, Vector3.zero, 3);
            explosion.LingerSeconds = 0.2f;
            var rig = FloatingRig(encounter, new Vector3(2, 0, 0));
            var hits = new List<Collider>();
            explosion.OnShotHitTarget.AddListener(hits.Add);
            EngineLoop.RunFrame();

            Assert.True(state.AnyInterstitialLensesExist);
            Assert.Equal(new[] { rig.GetComponent<Collider>() }, hits);
            Assert.True(rig.CurrentVelocity.x > 0 && rig.CurrentVelocity.y > 0);
            EngineLoop.RunFrames(20);
            Assert.True(explosion == null);
            Assert.False(state.AnyInterstitialLensesExist);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TimedEffectsRemoveThemselvesAndLeaveTheirAfterEffect()
        {
            var encounter = ShotTests.Fight();
            var smoke = new GameObject("Smoke");
            var effect = ShotTests.Under<DestroyAfterTimeElapsed>(encounter, "Flame");
            effect.TimeLength = 0.1f;
            effect.transform.position = new Vector3(1, 0, 2);
            effect.gameObject.AddComponent<InstantiateOnDestroy>().Prefab = smoke;
            EngineLoop.RunFrames(3);
            Assert.True(effect != null);
            EngineLoop.RunFrames(5);

            Assert.True(effect == null);
            Assert.Equal(new Vector3(1, 0, 2), GameObject.Find("Smoke(Clone)").transform.position);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void OnActionRespondersChangeTheContactedCharacter()
        {
            var encounter = AITests.Skirmish();
            var character = Object.FindObjectOfType<FriendlyCharacter>();
            var contact = new Deferred();
            var wrapper = new ZenjectSwitchBladeComponentWrapper(character, new TypeValuePair(typeof(IPromise), contact));
            var tracker = wrapper.Resolve<ICharacterTracker>();
            var team = character.CurrentState;
            var responders = new GameObject("Trap");

            tracker.ModifyMoves(-9);
            responders.AddComponent<OnActionGiveMoves>().DispatchEvent(wrapper);
            Assert.Equal(1, tracker.RemainingMoves);
            responders.AddComponent<OnActionDisableShooting>().DispatchEvent(wrapper);
            var state = encounter.InjectResolveType<CombatState>().StateForCharacter(character).Resources;
            var disable = responders.AddComponent<OnActionDisableMovement>();
            disable.DispatchEvent(wrapper);
            Assert.True(state.MovementIsDisabled);
            responders.AddComponent<OnActionImmobilizeTarget>().DispatchEvent(wrapper);
            var rig = character.GetComponent<PhysicsRig>();
            var slide = rig.ComputeProjectedDistance(Vector3.forward);
            var friction = responders.AddComponent<OnActionModifyFriction>();
            friction.FrictionMultiplier = 0.5f;
            friction.DispatchEvent(wrapper);
            EngineLoop.RunFrame();
            Assert.Equal(2 * slide, rig.ComputeProjectedDistance(Vector3.forward), 3);
            Assert.True(state.ShootingIsDisabled && state.MovementIsDisabled);
            Assert.True(character.GetComponent<Rigidbody>().isKinematic);

            contact.Resolve();
            Assert.False(state.ShootingIsDisabled || state.MovementIsDisabled);
            Assert.False(character.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal(slide, rig.ComputeProjectedDistance(Vector3.forward), 3);
            var lasting = new ZenjectSwitchBladeComponentWrapper(character, new TypeValuePair(typeof(IPromise), new Deferred()));
            disable.DispatchEvent(lasting);
            friction.DispatchEvent(lasting);
            EngineLoop.RunFrame();
            Assert.True(state.MovementIsDisabled);
            Assert.Equal(2 * slide, rig.ComputeProjectedDistance(Vector3.forward), 3);
            Object.Destroy(disable);
            friction.gameObject.GameplayDestroy();
            EngineLoop.RunFrame();
            Assert.False(state.MovementIsDisabled);
            Assert.Equal(slide, rig.ComputeProjectedDistance(Vector3.forward), 3);
            responders = new GameObject("Trap");

            var mana = team.CurrentMana;
            responders.AddComponent<GainTemporaryManaOnAction>().DispatchEvent(wrapper);
            Assert.True(team.CurrentMana > mana);
            var hand = team.Deck.CardsInHand.Count;
            responders.AddComponent<OnActionRedrawHand>().DispatchEvent(wrapper);
            Assert.Equal(hand, team.Deck.CardsInHand.Count);
            responders.AddComponent<OnActionRedrawHand>().DispatchEvent(new ZenjectSwitchBladeComponentWrapper(responders.transform));
            var deck = team.Deck.CardsInDeck.Count;
            responders.AddComponent<OnActionDrawCards>().DispatchEvent(wrapper);
            Assert.Equal(deck - 1, team.Deck.CardsInDeck.Count);
            responders.transform.position = new Vector3(5, 0, 5);
            responders.AddComponent<OnActionSnapToPoint>().DispatchEvent(wrapper);
            Assert.Equal(new Vector3(5, 0.5f, 5), character.transform.position);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // An explosion beside a slinger standing in a sling zone knocks it sideways: the zone relaunches it upwards and goes; one set to fire at a higher speed stays.
        [Fact]
        public void SlingZoneRelaunchesAMovingCharacterThenGoes()
        {
            var friendlies = new List<FriendlyCharacter>();
            var encounter = Arena(friendlies);
            var rig = friendlies[0].Rig;
            var zone = Zone<SlingZone>(encounter, rig.transform.position, 1.5f);
            var kill = zone.gameObject.AddComponent<KillArea>();
            var tuned = Zone<SlingZone>(encounter, rig.transform.position, 1.5f);
            tuned.minSpeed = 50; // too fast for the knock to set it off
            Zone<Explosion>(encounter, rig.transform.position + Vector3.left, 1);
            EngineLoop.RunFrames(2);

            Assert.Equal(new[] { rig.gameObject }, kill.Touching);
            Assert.True(rig.CurrentVelocity.y > 5);
            Assert.True(zone == null);
            Assert.True(tuned != null);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void DamageDrainAndRestoreResponders()
        {
            var encounter = AITests.Skirmish();
            var character = Object.FindObjectOfType<FriendlyCharacter>();
            var wrapper = new ZenjectSwitchBladeComponentWrapper(character);
            var hp = wrapper.Resolve<HPModule>();
            var tracker = wrapper.Resolve<ICharacterTracker>();
            var trap = ShotTests.Under<DamagePlayerOnAction>(encounter, "Trap");
            trap.Damage = 1;
            trap.DispatchEvent(wrapper);
            Assert.Equal(hp.MaxHits - 1, hp.RemainingHits);
            var factory = ShotTests.Power<SlugSource>(encounter).InjectResolveType<ISwitchBladeObjectFactory<CustomizableKinematicShotInfo, KinematicSpawnableShot>>();
            var shot = factory.Create(new CustomizableKinematicShotInfo(new Vector3(0, 50, 0), 0.3f, new Vector3(3, 0, 0), null, false, true, 5, new FireInstructions()));
            var blast = ShotTests.Under<DamagePlayerOnAction>(shot, "Blast");
            blast.Damage = 1;
            blast.verticalImpulse = 1;
            blast.DispatchEvent(wrapper);
            Assert.Equal(hp.MaxHits - 2, hp.RemainingHits);
            var push = character.GetComponent<PhysicsRig>().CurrentVelocity;
            Assert.True(push.x > 0 && push.y > 0 && push.z == 0);

            var drain = trap.gameObject.AddComponent<OnActionDrainTarget>();
            drain.movesToDrain = 1;
            drain.DispatchEvent(wrapper);
            Assert.Equal(0, tracker.RemainingMoves);

            var restore = trap.gameObject.AddComponent<OnActionRestorePlayer>();
            restore.restorationMode = RestorationMode.Everything;
            restore.DispatchEvent(wrapper);
            Assert.Equal(hp.MaxHits, hp.RemainingHits);
            Assert.Equal(tracker.MaxMoves, tracker.RemainingMoves);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ObjectEmitterThrowsTrackedCopiesThatAnActionClears()
        {
            var encounter = ShotTests.Fight();
            var ember = FloatingRig(encounter, new Vector3(0, -50, 0));
            var emitter = ShotTests.Under<SlugEffectTracker>(encounter, "Volcano").gameObject.AddComponent<ObjectEmitter>();
            emitter.prefabToEmit = ember.gameObject;
            emitter.copiesToEmit = 2;
            emitter.yEmitForce = 3;
            emitter.invocationPeriod = 0.05f;
            EngineLoop.RunFrames(12);

            var copies = System.Array.FindAll(Object.FindObjectsOfType<SlugEffectTracker>(), t => t.name.StartsWith("Rig(Clone)"));
            Assert.Equal(2, copies.Length);
            Assert.Equal(3f, copies[0].GetComponent<Rigidbody>().velocity.y, 3);
            Assert.True(emitter == null);
            new GameObject("Cleanse").AddComponent<OnActionClearSlugEffect>().DispatchEvent(new ZenjectSwitchBladeComponentWrapper(copies[0]));
            EngineLoop.RunFrame();
            Assert.True(copies[0] == null);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // The selected slinger taps the enemy and fires its basic shot, which carries a zigzag tail: the enemy it hits is
        // damaged by both and pushed towards the nearest other character, not straight away from the shooter.
        // The selected character taps the enemy and fires its basic shot: the shot in flight.
        static KinematicSpawnableShot ShootTheEnemy(CombatEncounter encounter, out AICharacter enemy, out FriendlyCharacter shooter)
        {
            enemy = Object.FindObjectOfType<AICharacter>();
            shooter = encounter.InjectResolveType<CombatSelectionController>().SelectedPlayer;
            TestHost.Tap(enemy.gameObject);
            return System.Array.Find(Object.FindObjectsOfType<KinematicSpawnableShot>(), s => s.gameObject.activeInHierarchy);
        }

        [Fact]
        public void ZigZagTailPushesTheHitTargetTowardsTheNextCharacter()
        {
            var friendlies = new List<FriendlyCharacter>();
            var encounter = Arena(friendlies);
            var shot = ShootTheEnemy(encounter, out var enemy, out var shooter);
            var tail = ShotTests.Under<ZigZagPush>(shot, "Tail");
            tail.gameObject.AddComponent<ListenForKinematicShotHittingTarget>();
            tail.Damage = 1;
            tail.Impulse = 20;
            tail.Mask = LayerMask.GetMask("Player");
            var hp = new ZenjectSwitchBladeComponentWrapper(enemy).Resolve<HPModule>();
            var hits = hp.RemainingHits;
            var start = enemy.transform.position;
            EngineLoop.RunFrames(50);

            Assert.Equal(hits - 2, hp.RemainingHits);
            var next = friendlies.Single(f => f != shooter).transform.position - start;
            Assert.True(Vector3.Angle(enemy.transform.position - start, next) < 45);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // A soccer bomb set in the arena: a solid ball with a wider trigger, kicked with a force of 4 and a lift of 1.
        static SoccerBomb Bomb(Component encounter, string name, Vector3 at)
        {
            var body = ShotTests.Under<Rigidbody>(encounter, name);
            body.transform.position = at;
            body.gameObject.AddComponent<SphereCollider>().radius = 0.3f;
            var reach = ShotTests.Under<SphereCollider>(body, "Reach");
            reach.isTrigger = true;
            reach.radius = 0.8f;
            var bomb = body.gameObject.AddComponent<SoccerBomb>();
            bomb.shotForce = 4;
            bomb.upForce = 1;
            bomb.blastRadius = 2.5f;
            bomb.blastForce = 600;
            bomb.explosionPrefab = new GameObject(name + "Boom");
            return bomb;
        }

        // A bomb dropped beside a slinger blasts as it lands, sending the slinger into a bomb on the ground, which the
        // slinger kicks away, stopping; the kicked bomb goes against a wall without blasting. A spent bomb set on the ground blasts once.
        [Fact]
        public void SoccerBombBlastsOnLandingAndIsKickedIntoAWall()
        {
            var friendlies = new List<FriendlyCharacter>();
            var encounter = Arena(friendlies);
            var rig = friendlies.Single(f => f.transform.position.z < 1).Rig;
            var landing = Bomb(encounter, "Bomb", new Vector3(-1.2f, 1.5f, 0));
            landing.explodeOnGrounded = true;
            var ball = Bomb(encounter, "Ball", new Vector3(2.5f, 0.3f, 0));
            var wall = ShotTests.Under<BoxCollider>(encounter, "Wall");
            wall.size = new Vector3(0.5f, 2, 4);
            wall.transform.position = new Vector3(4.5f, 1, 0);
            typeof(Wall).GetField("DoDestroyOnContact", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(wall.gameObject.AddComponent<Wall>(), true);
            for (int i = 0; i < 60 && ball.RemainingRounds == 9; i++) EngineLoop.RunFrame();

            Assert.True(landing == null);
            Assert.NotNull(GameObject.Find("BombBoom(Clone)"));
            Assert.Equal(8, ball.RemainingRounds);
            Assert.Equal(Vector3.zero, rig.CurrentVelocity);
            var flight = ball.GetComponent<Rigidbody>().velocity;
            Assert.True(flight.x > 3 && flight.y > 0);
            EngineLoop.RunFrames(60);
            Assert.True(ball == null);
            Assert.Null(GameObject.Find("BallBoom(Clone)"));
            var spent = Bomb(encounter, "Spent", new Vector3(-2.5f, 0.3f, 3)); // set on the ground with no rounds left: it blasts once
            spent.explodeOnGrounded = true;
            spent.RemainingRounds = 0;
            EngineLoop.RunFrame(0.05f); // a slow frame: it touches the ground before it updates
            Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "SpentBoom(Clone)");
            Assert.Empty(EngineLoop.Exceptions);
        }

        // A tractor shot of the slinger standing at the origin flies through it and on into the enemy: the enemy alone is
        // towed the way the shot flies until the beam runs out. One that ignores nobody, dropped onto the other slinger,
        // tows it and keeps facing down.
        [Fact]
        public void TractorShotTowsTheCharacterItTouchesUntilTheBeamRunsOut()
        {
            var friendlies = new List<FriendlyCharacter>();
            var encounter = Arena(friendlies);
            var shooter = friendlies.Single(f => f.transform.position.z < 1);
            var factory = ShotTests.Power<SlugSource>(encounter).InjectResolveType<ISwitchBladeObjectFactory<CustomizableKinematicShotInfo, KinematicSpawnableShot>>();
            var shot = factory.Create(new CustomizableKinematicShotInfo(new Vector3(-2, 0.5f, 0), 0.3f, new Vector3(5, 0, 0), null, false, true, 5, new FireInstructions(shooter, null)));
            var tractor = shot.gameObject.AddComponent<TractorManager>();
            tractor.fixedRotation = true;
            var target = Object.FindObjectOfType<AICharacter>().GetComponent<PhysicsRig>();
            for (int i = 0; i < 150 && shot.GetComponentInChildren<TractorBeam>() == null; i++) EngineLoop.RunFrame();
            var beam = Assert.Single(shot.GetComponentsInChildren<TractorBeam>());
            EngineLoop.RunFrames(20);

            Assert.True(tractor.transform.forward == Vector3.right);
            Assert.True(target.CurrentVelocity.x > 0);
            Assert.Equal(Vector3.zero, shooter.Rig.CurrentVelocity);
            Assert.True(beam.GetComponent<LineRenderer>().enabled);
            EngineLoop.RunFrames(100);
            Assert.False(beam.enabled || beam.GetComponent<LineRenderer>().enabled);

            var other = friendlies.Single(f => f != shooter).Rig;
            var drop = factory.Create(new CustomizableKinematicShotInfo(other.transform.position + Vector3.up * 2, 0.3f, Vector3.down * 5, null, false, true, 5, new FireInstructions(shooter, null)));
            tractor = drop.gameObject.AddComponent<TractorManager>();
            tractor.fixedRotation = true;
            tractor.ignoreShooter = false;
            for (int i = 0; i < 30 && drop.GetComponentInChildren<TractorBeam>() == null; i++) EngineLoop.RunFrame();
            Assert.NotNull(drop.GetComponentInChildren<TractorBeam>());
            Assert.True(tractor.transform.forward == Vector3.down);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // A hover zone set over a slinger standing on the arena's ground lifts it to its altitude above the ground and
        // holds it there without gravity until the zone goes; ForceTowardsY lifts a body towards its height.
        [Fact]
        public void HoverLiftsTheCharacterInItsZoneAboveTheGround()
        {
            var friendlies = new List<FriendlyCharacter>();
            var encounter = Arena(friendlies);
            var rig = friendlies[0].Rig;
            var zone = ShotTests.Under<BoxCollider>(encounter, "Hover");
            zone.isTrigger = true;
            zone.size = new Vector3(1, 6, 1);
            zone.transform.position = rig.transform.position;
            var hover = zone.gameObject.AddComponent<Hover>();
            hover.hoverAltitude = 2;
            var lift = ShotTests.Under<Rigidbody>(encounter, "Lift");
            lift.useGravity = false;
            lift.gameObject.AddComponent<ForceTowardsY>().TowardsY = 5;
            EngineLoop.RunFrame();
            Assert.Equal(Time.fixedDeltaTime, lift.velocity.y, 4);
            EngineLoop.RunFrames(200);

            var body = rig.GetComponent<Rigidbody>();
            Assert.False(body.useGravity);
            Assert.InRange(rig.transform.position.y, 1.9f, 2f);
            Assert.Equal(RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY, body.constraints);
            Object.Destroy(hover);
            EngineLoop.RunFrames(60);
            Assert.True(body.useGravity);
            Assert.Equal(0.5f, rig.transform.position.y, 2);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // A minion set beside a slinger finds it by its designator's overlap sphere, counting its two colliders as one
        // and leaving out the slinger farther off, and is propelled towards it; a post with no body to propel stays put.
        [Fact]
        public void DesignatorOverlapFindsTheNearRigAndPropelsTheMinionThere()
        {
            var friendlies = new List<FriendlyCharacter>();
            var encounter = Arena(friendlies);
            var rig = friendlies[0].Rig;
            var minion = ShotTests.Under<Rigidbody>(encounter, "Minion");
            minion.useGravity = false;
            minion.transform.position = rig.transform.position + new Vector3(-3, 0, 0);
            minion.gameObject.AddComponent<BoxCollider>();
            var designator = minion.gameObject.AddComponent<TargetDesignator>();
            typeof(TargetDesignator).GetField("UseOverlapSphere", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(designator, true);
            designator.SphereRadius = 3;
            designator.maxNumberOfTargets = 2;
            var propel = minion.gameObject.AddComponent<PropelToTargetOnAction>();
            propel.PropulsionForce = 10;
            EngineLoop.RunFrame();
            var targets = new List<PhysicsRig>();
            ((IValidContactList<PhysicsRig>)designator).ListValidContacts(targets);
            Assert.Equal(new[] { rig }, targets);
            propel.DispatchEvent(new ZenjectSwitchBladeComponentWrapper(rig));
            EngineLoop.RunFrame();

            Assert.True(minion.velocity.x > 0 && minion.velocity.z == 0);
            var post = ShotTests.Under<BoxCollider>(encounter, "Post"); // no body to propel
            post.transform.position = rig.transform.position + new Vector3(3, 0, 0);
            post.gameObject.AddComponent<TargetDesignator>().SphereRadius = 3;
            typeof(TargetDesignator).GetField("UseOverlapSphere", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(post.GetComponent<TargetDesignator>(), true);
            var stuck = post.gameObject.AddComponent<PropelToTargetOnAction>();
            EngineLoop.RunFrames(2);
            ((IValidContactList<PhysicsRig>)post.GetComponent<TargetDesignator>()).ListValidContacts(targets);
            Assert.Equal(new[] { rig }, targets);
            stuck.DispatchEvent(new ZenjectSwitchBladeComponentWrapper(rig));
            Assert.Empty(EngineLoop.Exceptions);
        }

        // A slinger given a bounce while its contact lasts bounces off the ground it falls on, and only rests once the
        // contact ends; a ward spawns where it was touched; the mana curve stretches.
        [Fact]
        public void RespondersBounceSpawnAndStretchTheManaCurve()
        {
            var encounter = AITests.Skirmish();
            var character = Object.FindObjectOfType<FriendlyCharacter>();
            var rig = character.Rig;
            var contact = new Deferred();
            var wrapper = new ZenjectSwitchBladeComponentWrapper(character, new TypeValuePair(typeof(IPromise), contact));
            var trap = ShotTests.Under<OnActionModifyBounce>(encounter, "Trap");
            trap.BounceMultiplier = 0.5f;
            var spawn = trap.gameObject.AddComponent<InstantiatePrefabOnAction>();
            spawn.Prefab = new GameObject("Ward");
            spawn.PositionAtContactPoint = spawn.SlugCreated = spawn.InstantiateOnlyOnce = true;
            EngineLoop.RunFrame();
            trap.DispatchEvent(wrapper);
            spawn.DispatchEvent(wrapper);
            spawn.DispatchEvent(wrapper);
            var at = rig.transform.position;
            float rise = 0;
            for (int i = 0; i < 36; i++, EngineLoop.RunFrame()) rise = Mathf.Max(rise, rig.CurrentVelocity.y);

            Assert.True(rise > 0.5f);
            var ward = Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "Ward(Clone)");
            Assert.Equal(at, ward.position);
            Assert.NotNull(ward.GetComponent<SlugEffectTracker>());
            contact.Resolve();
            EngineLoop.RunFrames(36);
            Assert.Equal(0.5f, rig.transform.position.y, 3);
            Assert.Equal(Vector3.zero, rig.CurrentVelocity);

            var team = character.CurrentState;
            var mana = team.MaxMana;
            trap.gameObject.AddComponent<AddManaCurveOffsetOnAction>().DispatchEvent(wrapper);
            Assert.True(team.MaxMana > mana);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void FollowerJoinsTheWorldPlayerItTouchedUntilTheContactEnds()
        {
            TestHost.Boot();
            UnityEngine.SceneManagement.SceneManager.LoadScene("WorldGraph");
            EngineLoop.RunFrame();
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            new GameObject("Curvy").AddComponent<FluffyUnderware.Curvy.CurvyGlobalManager>();
            var path = new GameObject("Path", typeof(FluffyUnderware.Curvy.CurvySpline), typeof(WorldGraphPathSpline));
            var point = new GameObject("CP").AddComponent<FluffyUnderware.Curvy.CurvySplineSegment>();
            point.transform.SetParent(path.transform);
            var waypoint = new GameObject("Waypoint").AddComponent<WorldGraphWaypoint>();
            waypoint.Location = point;
            waypoint.GraphNodeID = Resources.Load<IDWorldGraphNode>("Data/WorldGraphNodes/StartWaypoint");
            var graph = new GameObject("WorldGraph").AddComponent<WorldGraph>();
            EngineLoop.RunFrames(3);
            var player = Object.FindObjectOfType<WorldPlayerCharacter>();
            var companion = new GameObject("Companion");
            companion.SetActive(false);
            var follow = ShotTests.Under<OnActionFollowPlayer>(graph, "Follow");
            foreach (var (field, value) in new (string, object)[] { ("ThisWillFollow", companion.transform), ("RevertOnExit", true) })
                typeof(OnActionFollowPlayer).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(follow, value);
            EngineLoop.RunFrame();
            var contact = new Deferred();
            follow.DispatchEvent(new ZenjectSwitchBladeComponentWrapper(player, new TypeValuePair(typeof(IPromise), contact)));
            EngineLoop.RunFrame();

            Assert.True(companion.activeSelf);
            Assert.Equal(player.transform.position, companion.transform.position);
            contact.Resolve();
            Assert.False(companion.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }
        // Two auras set on a slinger attach to it and expand: one aims a beam at the other slinger it then reaches, not at
        // its host; the other, which breaks on a stranger's contact, goes.
        [Fact]
        public void AttachedAuraRidesItsHostAimsEffectsAtOthersAndBreaksOnAStranger()
        {
            var friendlies = new List<FriendlyCharacter>();
            var encounter = Arena(friendlies);
            var host = friendlies[0].Rig;
            var other = friendlies[1].Rig;
            var aura = Zone<AttachToCharacter>(encounter, host.transform.position + new Vector3(0, 0, 0.5f), 1);
            aura.attachAndExpand = true;
            var designator = aura.gameObject.AddComponent<TargetDesignator>();
            designator.maxNumberOfTargets = 2;
            typeof(TargetDesignator).GetField("IgnoreAttachment", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(designator, true);
            var beams = aura.gameObject.AddComponent<DirectionalEffectInstantiator>();
            beams.td = designator;
            beams.effectPrefab = new GameObject("Beam").transform;
            var brittle = Zone<AttachToCharacter>(encounter, host.transform.position, 1);
            brittle.attachAndExpand = brittle.destroyOnPlayerContact = true;
            EngineLoop.RunFrames(3);

            Assert.Equal(host.transform, aura.transform.parent);
            Assert.Equal(host.transform.position, aura.transform.position);
            Assert.Equal(Vector3.one * 3.5f, aura.transform.localScale);
            var beam = Assert.Single(beams.targetTracker).Value;
            Assert.Same(other.GetComponent<Collider>(), Assert.Single(beams.targetTracker).Key);
            Assert.True(beam.gameObject.activeSelf);
            Assert.True(Vector3.Distance((other.transform.position - host.transform.position).normalized, beam.forward) < 1e-3f);
            Assert.True(brittle == null);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // A sled on slippery ground, dragged back and flung: it slides, leaves an ice brick along its first five units and
        // goes once it stops with no moves left.
        [Fact]
        public void DraggedSledIsFlungLeavesAnIceTrailAndGoesWhenSpent()
        {
            var encounter = ShotTests.Fight();
            Camera.main.transform.position = new Vector3(0, 10, 0);
            Camera.main.transform.rotation = Quaternion.Euler(90, 0, 0);
            var ground = ShotTests.Under<BoxCollider>(encounter, "Ground");
            ground.size = new Vector3(40, 1, 40);
            ground.transform.position = new Vector3(0, -0.5f, 0);
            var sled = ShotTests.Rig(encounter, new Vector3(0, 0.5f, 0));
            sled.Friction = 0.08f;
            sled.gameObject.AddComponent<LineRenderer>().enabled = false;
            var drag = sled.gameObject.AddComponent<DragToMove>();
            drag.maxFling = 3;
            drag.forceModifier = 1;
            drag.forceMode = ForceMode.VelocityChange;
            drag.sleepThreshold = 0.5f;
            drag.moves = 1;
            var trail = sled.gameObject.AddComponent<IceTrailGenerator>();
            trail.IcePrefab = new GameObject("Ice");
            EngineLoop.RunFrame();
            TestHost.Drag(sled.gameObject, Camera.main.WorldToScreenPoint(sled.transform.position), Camera.main.WorldToScreenPoint(new Vector3(-4, 0.5f, 0)));
            EngineLoop.RunFrame();
            Assert.True(sled.GetComponent<LineRenderer>().enabled);
            drag.Fling();
            drag.Fling();
            EngineLoop.RunFrame();

            Assert.Equal(3f, sled.CurrentVelocity.x, 1);
            Assert.Equal(0f, sled.CurrentVelocity.z, 2);
            EngineLoop.RunFrames(168);
            var brick = GameObject.Find("Ice(Clone)").transform;
            Assert.Equal(2.5f, brick.position.x, 1);
            Assert.Equal(0f, brick.position.y, 3);
            Assert.InRange(brick.localScale.y, 5f, 5.1f);
            Assert.True(Vector3.Distance(brick.up, Vector3.right) < 1e-3f);
            EngineLoop.RunFrames(72);
            Assert.True(sled == null);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // Spawn points set a little above the arena's ground: each slinger appears standing on the ground below its point.
        [Fact]
        public void SpawnPointsStandTheirCharactersOnTheGroundBelow()
        {
            Arena(new List<FriendlyCharacter>());

            foreach (var rig in Object.FindObjectsOfType<PhysicsRig>())
                Assert.Equal(0.5f, rig.transform.position.y, 3);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // A shadow under a lamp hanging over the ground lies on the ground below it, shrinking with the height; under one
        // hanging past the ground's edge it stays where it hangs.
        [Fact]
        public void ShadowsSeekTheGroundBelowThem()
        {
            TestHost.Start();
            var ground = new GameObject("Ground").AddComponent<BoxCollider>();
            ground.size = new Vector3(10, 1, 10);
            ground.transform.position = new Vector3(0, -0.5f, 0);
            var shadows = new[] { new Vector3(2, 5, 0), new Vector3(20, 5, 0) }.Select(at =>
            {
                var lamp = new GameObject("Lamp");
                lamp.transform.position = at;
                var shadow = new GameObject("Shadow").AddComponent<AlignToGround>();
                shadow.transform.SetParent(lamp.transform, false);
                shadow.Mask = 1;
                return shadow.transform;
            }).ToArray();
            EngineLoop.RunFrame();

            Assert.True(shadows[0].position == new Vector3(2, 0.1f, 0));
            Assert.Equal(0.8f, shadows[0].localScale.x, 3);
            Assert.Equal(new Vector3(20, 5, 0), shadows[1].position);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // The fireball with a part that keeps it 3 away from characters: no solution at a target with a slinger beside it,
        // one at a target standing alone.
        [Fact]
        public void MinDistanceConditionRefusesTargetsNearPlayers()
        {
            var encounter = ShotTests.Fight();
            var part = new GameObject("Distance").AddComponent<BRMinDistanceFromPlayersCondition>();
            part.MinDistance = 3;
            var fireball = Resources.Load<GameObject>("SlugPowerPrefabs/InfurnusFireball").GetComponent<BRSlugPower>();
            ((List<GameObject>)typeof(BRSlugPower).GetField("PowerComponentPrefabs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(fireball)).Add(part.gameObject);
            var power = (BRSlugPower)encounter.InjectResolveType<ISwitchBladeObjectFactory<SlugPower, ISlugPowerGenerator>>().Create(Resources.Load<SlugPower>("Data/Slugs/SlugPower/InfurnusFireball"));
            var bystander = ShotTests.Target(encounter, new Vector3(3, 0, 6));
            bystander.Property = bystander;
            bystander.gameObject.layer = LayerMask.NameToLayer("Player");
            var crowded = ShotTests.Target(encounter, new Vector3(0, 0, 6));
            var alone = ShotTests.Target(encounter, new Vector3(-6, 0, 0));
            foreach (var target in new[] { crowded, alone }) target.gameObject.layer = LayerMask.NameToLayer("Interaction"); // unmet by the path sweep

            Assert.Null(power.Calculate(crowded, new Shooter(Vector3.zero, 0.5f, null)));
            Assert.NotNull(power.Calculate(alone, new Shooter(Vector3.zero, 0.5f, null)));
            Assert.Empty(EngineLoop.Exceptions);
        }

        // A fireball at a target beyond the lob's reach, just in front of a wall: its straight path, clear for all but its last hundredth, will do.
        [Fact]
        public void FireballTakesAStraightPathClearForAllButItsLastHundredth()
        {
            var encounter = ShotTests.Fight();
            var power = (BRSlugPower)encounter.InjectResolveType<ISwitchBladeObjectFactory<SlugPower, ISlugPowerGenerator>>().Create(Resources.Load<SlugPower>("Data/Slugs/SlugPower/InfurnusFireball"));
            var target = ShotTests.Target(encounter, new Vector3(0, 0, 11));
            target.gameObject.layer = LayerMask.NameToLayer("Interaction"); // unmet by the path sweep
            var wall = ShotTests.Under<BoxCollider>(encounter, "Wall");
            wall.size = new Vector3(4, 2, 0.5f);
            wall.transform.position = new Vector3(0, 0, 11.37f); // the sweep meets it 10.22 along its 10.3

            Assert.NotNull(power.Calculate(target, new Shooter(Vector3.zero, 0.5f, null)));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ParticleEffectGoesOnlyWhenItsParticlesFinish()
        {
            ShotTests.Fight();
            var burst = new GameObject("Burst").AddComponent<DestroyAfterParticleFinishes>();
            var particles = new GameObject("Sparks").AddComponent<ParticleSystem>();
            particles.transform.SetParent(burst.transform);
            particles.Play();
            var bare = new GameObject("Bare").AddComponent<DestroyAfterParticleFinishes>();
            EngineLoop.RunFrames(2);
            Assert.True(burst != null);
            particles.Stop();
            EngineLoop.RunFrame();

            Assert.True(burst == null);
            Assert.True(bare != null);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void PowerPartsAttachTheirPrefabToTheShotAndGuidancePairsMappersWithPaths()
        {
            var encounter = ShotTests.Fight();
            var part = new GameObject("SparkPart").AddComponent<BRAttachPrefabPostProcessor>();
            part.Prefab = new GameObject("Sparks");
            var fireball = Resources.Load<GameObject>("SlugPowerPrefabs/InfurnusFireball").GetComponent<BRSlugPower>();
            ((List<GameObject>)typeof(BRSlugPower).GetField("PowerComponentPrefabs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(fireball)).Add(part.gameObject);
            var power = (BRSlugPower)encounter.InjectResolveType<ISwitchBladeObjectFactory<SlugPower, ISlugPowerGenerator>>().Create(Resources.Load<SlugPower>("Data/Slugs/SlugPower/InfurnusFireball"));
            var shooter = FloatingRig(encounter, new Vector3(0, -50, 0));
            var target = ShotTests.Target(encounter, new Vector3(0, 0, 6));
            target.gameObject.layer = LayerMask.NameToLayer("Interaction"); // a layer the power's path sweep does not meet
            power.Calculate(target, new Shooter(Vector3.zero, 0.5f, null)).Execute(new FireInstructions(null, shooter));

            var shot = GameObject.Find("CustomKinematicSpawableShot").transform;
            var sparks = System.Array.Find(shot.GetComponentsInChildren<Transform>(), t => t.name == "Sparks(Clone)");
            Assert.Equal(shot.position, sparks.position);

            var guidance = ShotTests.Under<BRPlayerShotMapper>(encounter, "Guidance").gameObject;
            var path = guidance.AddComponent<BRStraightRadialPath>();
            var systems = guidance.AddComponent<BRGuidanceComponent>().GuidanceSystems;
            var pair = Assert.Single(systems);
            Assert.Same(guidance.GetComponent<BRPlayerShotMapper>(), pair.Key);
            Assert.Equal(new IBasicRecipePathGenerator[] { path }, pair.Value);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
