using System.Collections.Generic;
using System.Linq;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ShotTests
    {
        // A fight in progress: the combat encounter's nested container, which objects under it resolve from.
        internal static CombatEncounter Fight()
        {
            TestHost.Boot();
            var encounter = new GameObject("CombatEncounter").AddComponent<CombatEncounter>();
            EngineLoop.RunFrames(2);
            if (Camera.main == null)
                new GameObject("CombatCamera") { tag = "MainCamera" }.AddComponent<Camera>();
            EngineLoop.Exceptions.Clear();
            return encounter;
        }

        internal static T Under<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        // A power as SlugPowerPrefabGenerator.Factory makes it: tagged with its slug.
        internal static T Power<T>(Component parent) where T : Component
        {
            var power = Under<T>(parent, "Power");
            (power.GetComponent<SlugSource>() ?? power.gameObject.AddComponent<SlugSource>()).Slug = Resources.Load<Slug>("Data/Slugs/Slug/Infurnus");
            return power;
        }

        internal static KinematicSpawnableShot ShotPrefab(bool gravity)
        {
            return Resources.Load<KinematicSpawnableShot>(gravity ? "BasicShotPrefabs/Shots/LobShot" : "BasicShotPrefabs/Shots/SlingShot");
        }

        // A character to shoot at: on the Player layer, which the shot paths' sweeps pass through.
        internal static ShotTarget Target(Component parent, Vector3 at)
        {
            var target = Under<ShotTarget>(parent, "Target");
            target.gameObject.layer = LayerMask.NameToLayer("Player");
            target.gameObject.AddComponent<SphereCollider>();
            target.transform.position = at;
            return target;
        }

        [Fact]
        public void LinearSolverAimsStraightAtTheTarget()
        {
            var encounter = Fight();
            var solver = Power<KinematicLinearFiringSolution>(encounter);
            solver.Shot = ShotPrefab(false);
            solver.Velocity = 10;
            var target = Target(encounter, new Vector3(6, 0, 0));

            var solution = (KinematicFiringSolution)solver.Calculate(target, new Shooter(Vector3.zero, 0.5f, null));

            Assert.Equal(0.25f * 1.05f + 0.5f, solution.Origin.x, 3);
            Assert.Equal(new Vector3(10, 0, 0), solution.InitialVelocity);
            Assert.Null(solution.PointBlankVelocity);
            solver.MaxRadius = 5;
            Assert.Null(solver.Calculate(target, new Shooter(Vector3.zero, 0.5f, null)));
            Assert.Equal(5f, solver.EffectiveRadius);
            solver.MaxRadius = 0;
            Assert.Null(solver.EffectiveRadius);
            var shooter = new Shooter(Vector3.zero, 0.5f, null);
            Assert.Equal(Vector3.right, ((KinematicFiringSolution)solver.Calculate(Target(encounter, new Vector3(0.8f, 0, 0)), shooter)).PointBlankVelocity);
            solver.Shot = ShotPrefab(true);
            var arc = (KinematicFiringSolution)solver.Calculate(target, shooter);
            Assert.Equal(10f, arc.InitialVelocity.magnitude, 3);
            Assert.Equal(6 - arc.Origin.x, arc.InitialVelocity.x * 2 * arc.InitialVelocity.y / -Physics.gravity.y, 2);
            var down = (KinematicFiringSolution)solver.Calculate(target, new Shooter(new Vector3(0, 2, 0), 0.5f, null)); // from 2 above the target
            var t = (6 - down.Origin.x) / down.InitialVelocity.x;
            Assert.Equal(-2f, down.InitialVelocity.y * t + Physics.gravity.y * t * t / 2, 2);
            solver.Velocity = 5;
            Assert.Null(solver.Calculate(target, shooter));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void LobSolverArcsOverAndPointBlankShotsPush()
        {
            var encounter = Fight();
            var solver = Power<KinematicLobFiringSolution>(encounter);
            solver.Shot = ShotPrefab(true);
            var target = Target(encounter, new Vector3(8, 0, 0));

            var solution = (KinematicFiringSolution)solver.Calculate(target, new Shooter(Vector3.zero, 0, null));
            Assert.True(solution.InitialVelocity.y > 0);
            Assert.True(solution.InitialVelocity.x > 0);
            var near = (KinematicFiringSolution)solver.Calculate(Target(encounter, new Vector3(0.5f, 0, 0)), new Shooter(Vector3.zero, 0, null));
            Assert.Equal(Vector3.right, near.PointBlankVelocity);
            Assert.Null(solver.Calculate(Target(encounter, new Vector3(3, 20, 0)), new Shooter(Vector3.zero, 0, null)));
            solver.MaxRadius = 5;
            Assert.Null(solver.Calculate(target, new Shooter(Vector3.zero, 0, null)));
            Assert.Empty(EngineLoop.Exceptions);
        }

        // The contacts a shot reports until it is gone, and where it was at the last one.
        static List<Collider> Flight(KinematicSpawnableShot shot, out Vector3 end, float frame = 1f / 60f)
        {
            var hits = new List<Collider>();
            var at = Vector3.zero;
            shot.GetComponent<ExplodeOnContact>().OnShotHitTarget.AddListener(c => { hits.Add(c); at = shot.transform.position; });
            for (int i = 0; i < 300 && shot != null; i++)
                EngineLoop.RunFrame(frame);
            end = at;
            return hits;
        }

        [Fact]
        public void CustomShotsExplodeOnWallsOrTimeOut()
        {
            var encounter = Fight();
            var factory = Power<SlugSource>(encounter).InjectResolveType<ISwitchBladeObjectFactory<CustomizableKinematicShotInfo, KinematicSpawnableShot>>();
            var wall = Under<BoxCollider>(encounter, "Wall");
            wall.gameObject.AddComponent<Wall>();
            wall.transform.position = new Vector3(0, 1, 1.5f);
            KinematicSpawnableShot Fire(Vector3 velocity) =>
                factory.Create(new CustomizableKinematicShotInfo(Vector3.up, 0.3f, velocity, null, false, true, 0.5f, new FireInstructions()));
            var shot = Fire(Vector3.forward * 3);

            Assert.Equal(0.3f, shot.GetComponent<SphereCollider>().radius);
            Assert.True(shot.TryGetProperty(out IShotKnockbackOverride knockback));
            Assert.Equal(Vector3.forward, knockback.CalculateInstructions(null).ShotDirection);
            Assert.Equal(new Collider[] { wall }, Flight(shot, out _));
            Assert.Equal(new Collider[] { null }, Flight(Fire(Vector3.back * 3), out _));
            Assert.Empty(EngineLoop.Exceptions);
        }

        internal static PhysicsRig Rig(Component parent, Vector3 at)
        {
            var rig = Under<Rigidbody>(parent, "Rig").gameObject;
            rig.AddComponent<SphereCollider>();
            rig.transform.position = at;
            return rig.AddComponent<PhysicsRig>();
        }

        [Fact]
        public void KickLocksTheCasterUntilItsAnimatorStateTriggersIt()
        {
            var encounter = Fight();
            var caster = Rig(encounter, Vector3.zero);
            var factory = encounter.InjectResolveType<ISwitchBladeObjectFactory<SpawnableKick.SpawnableKickConfig, SpawnableKick>>();
            var kick = factory.Create(new SpawnableKick.SpawnableKickConfig(caster, 2.5f, 4));
            Assert.True(caster.GetComponent<Rigidbody>().isKinematic);
            Assert.True(kick.Finished.IsPending());

            EngineLoop.RunFrame();

            Assert.False(kick.Finished.IsPending());
            Assert.False(caster.GetComponent<Rigidbody>().isKinematic);
            Assert.True(kick == null);
            var dropped = factory.Create(new SpawnableKick.SpawnableKickConfig(caster, 2.5f, 4));
            dropped.gameObject.GameplayDestroy();
            EngineLoop.RunFrame();
            Assert.True(dropped.Finished.IsResolved());
            Assert.False(caster.GetComponent<Rigidbody>().isKinematic);
            var cut = factory.Create(new SpawnableKick.SpawnableKickConfig(caster, 2.5f, 4));
            var hp = caster.InjectResolveType<HPModule>();
            hp.DoDamage(hp.RemainingHits);
            EngineLoop.RunFrames(2);
            Assert.Equal("Canceled", cut.Finished.Error.Message);
            Assert.True(cut == null);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // A kick wider than the one a dash gives reaches the enemy 9 away from the slinger at the end of the line, pushing it on.
        [Fact]
        public void AKickReachesAsFarAsItsRadius()
        {
            var encounter = AITests.Skirmish();
            EngineLoop.RunFrames(30);
            var caster = Object.FindObjectsOfType<FriendlyCharacter>().OrderBy(f => f.transform.position.x).First().Rig;
            var enemy = Object.FindObjectOfType<AICharacter>().GetComponent<PhysicsRig>();
            encounter.InjectResolveType<ISwitchBladeObjectFactory<SpawnableKick.SpawnableKickConfig, SpawnableKick>>().Create(new SpawnableKick.SpawnableKickConfig(caster, 9.5f, 4));
            EngineLoop.RunFrame();

            Assert.True(enemy.CurrentVelocity.x > 0);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void KnockbackRules()
        {
            var encounter = Fight();
            var body = Rig(encounter, Vector3.zero).KinematicsModule;
            body.GetComponent<Rigidbody>().useGravity = false;
            body.ApplyForceMode(new Vector3(2, 0, 0), ForceMode.VelocityChange);
            Assert.Equal(new Vector3(2, 0, 0), body.RawVelocity);
            body.GetComponent<Rigidbody>().mass = 2;
            body.ApplyForceMode(new Vector3(0, 0, 4), ForceMode.Impulse);
            body.ApplyForceMode(new Vector3(0, 0, 4 / Time.fixedDeltaTime), ForceMode.Force);
            body.ApplyForceMode(new Vector3(0, 1 / Time.fixedDeltaTime, 0), ForceMode.Acceleration);
            Assert.True(Vector3.Distance(new Vector3(2, 1, 4), body.RawVelocity) < 1e-3f);
            var lob = Resources.Load<LobShot>("BasicShotPrefabs/Shots/SpawnableLob");
            var thrown = Object.Instantiate(lob);
            thrown.ShootAt(new SpawnableShotConfig { Direction = Vector3.forward, Power = 0.5f });
            Assert.Equal(new Vector3(0, 2, 2.5f), thrown.GetComponent<Rigidbody>().velocity);
            var calculator = new KinematicShotResultCalculator { KnockbackImpulse = 3 };
            Assert.Equal(new Vector3(0, 0, -3), calculator.CalculateKnockbackForVelocity(new Vector3(0, 0, 10)));
        }

        [Fact]
        public void BasicShotsAndPowerPrefabsComeFromResources()
        {
            var encounter = Fight();
            var sling = ScriptableObject.CreateInstance<BasicShotInfo>();
            sling.name = "Sling";
            sling.Slug = Resources.Load<Slug>("Data/Slugs/Slug/Infurnus");
            var calculator = encounter.InjectResolveType<ISwitchBladeObjectFactory<BasicShotAndVisGeneratorInfo, ISpecifiedFiringSolutionCalculator>>()
                .Create(new BasicShotAndVisGeneratorInfo(sling, new VisGeneratorInfo()));
            var near = Target(encounter, new Vector3(0, 0, 4));
            var far = Target(encounter, new Vector3(0, 0, 20));
            Assert.NotNull(calculator.Calculate(near, new Shooter(Vector3.zero, 0.5f, null)));
            Assert.Null(calculator.Calculate(far, new Shooter(Vector3.zero, 0.5f, null)));
            var heuristic = encounter.InjectResolveType<ISwitchBladeObjectFactory<SpecifiedShotHeuristicRequest, IPathfindingHeuristicCalculator>>()
                .Create(new SpecifiedShotHeuristicRequest(sling, far));
            Assert.Equal(8f, heuristic.EstimateDistance(Vector3.zero), 3);

            var power = Resources.Load<SlugPower>("Data/Slugs/SlugPower/InfurnusReplenish");
            var generator = (SlugPowerPrefabGenerator)encounter.InjectResolveType<ISwitchBladeObjectFactory<SlugPower, ISlugPowerGenerator>>().Create(power);
            var lob = Assert.IsType<KinematicLobFiringSolution>(generator.VisGenerator);
            Assert.Equal(10f, lob.EffectiveRadius);
            Assert.Equal(power.Slug, lob.InjectResolveType<Slug>());
            var aim = generator.VisGenerator.SpawnVisualizer(new VisGeneratorInfo());
            EngineLoop.RunFrame();
            aim.UpdateVisualization(new PointerFiringSolutionRequest { Shooter = new Shooter(Vector3.zero, 0.5f, null) });
            Assert.Null(aim.CurrentVisualization);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void SpawnableShotLaunchesACopyAndReportsItsKnockback()
        {
            var encounter = Fight();
            var state = encounter.InjectResolveType<CombatState>();
            var prefab = Resources.Load<SpawnableShot>("BasicShotPrefabs/Shots/SpawnableLob");
            var result = prefab.SpawnCopy(encounter.InjectResolveType<SimplePrefabFactory>(), new Vector3(0, 1, 2), 0.5f, new Shooter(Vector3.zero, 0.5f, null));

            var copy = System.Array.Find(Object.FindObjectsOfType<SpawnableShot>(), s => s.name.EndsWith("(Clone)"));
            Assert.Equal(new Vector3(0, 0, 0.5f), result.AimResult.AimDirection);
            Assert.Equal(new Vector3(0, 0, -2), result.KnockbackImpulse);
            Assert.Equal(0.5f + 0.5f + 0.1f, copy.transform.position.z, 3);
            Assert.Equal(new Vector3(0, 2, 2.5f), copy.GetComponent<Rigidbody>().velocity);
            Assert.True(state.AnyInterstitialLensesExist);
            copy.gameObject.GameplayDestroy();
            EngineLoop.RunFrame();
            Assert.False(state.AnyInterstitialLensesExist);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AimingFeedbackFollowsTheVisualizedSolutions()
        {
            var encounter = Fight();
            var sling = ScriptableObject.CreateInstance<BasicShotInfo>();
            sling.name = "Sling";
            sling.Slug = Resources.Load<Slug>("Data/Slugs/Slug/Infurnus");
            var visualizer = (SpecifiedShotVisualizer)encounter.InjectResolveType<ISwitchBladeObjectFactory<BasicShotAndVisGeneratorInfo, IVisualizedSpecifiedFiringSolutionCalculator>>()
                .Create(new BasicShotAndVisGeneratorInfo(sling, new VisGeneratorInfo()));
            var near = Target(encounter, new Vector3(0, 0, 4));
            var far = Target(encounter, new Vector3(0, 0, 20));
            visualizer.UpdateVisualization(new VisualizedSpecifiedFiringSolutionRequest(new List<IShotTarget> { near, far }, new Shooter(Vector3.right, 0.5f, null)));
            EngineLoop.RunFrame();

            Assert.Equal(new IShotTarget[] { near }, visualizer.CurrentlyAvailableTargets);
            Assert.NotNull(visualizer.CurrentSolutionForTarget(near));
            Assert.Null(visualizer.CurrentSolutionForTarget(far));
            Assert.Equal(Vector3.right, visualizer.Shooter.ShotOrigin);
            var ring = visualizer.GetComponentInChildren<TargetUI>();
            Assert.Equal(Vector3.right, ring.transform.position);
            Assert.Equal(24f, ring.ScaleWithRadius.transform.localScale.x);
            typeof(CombatEncounter).GetField("IsTutorialEncounter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(encounter, true);
            var tutorial = new GameObject("BattleUI").AddComponent<TutorialBattleUI>();
            Assert.Null(visualizer.TargetUIInfo);
            tutorial.enableBasicShotVisualizer = true;
            Assert.Equal(12f, visualizer.TargetUIInfo.Value.Radius);
            visualizer.Finish();
            EngineLoop.RunFrame();
            Assert.True(visualizer == null);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ShotRadiusComesFromItsSourceBehaviourOrItsSphereCollider()
        {
            var encounter = Fight();
            var shot = Under<SphereCollider>(encounter, "Shot");
            shot.radius = 0.3f;
            Assert.Equal(0.3f, shot.InjectResolveType<IShotRadiusSource>().Radius);
            var blast = shot.gameObject.AddComponent<SphereColliderShotRadiusSourceBehaviour>();
            blast.Collider = Under<SphereCollider>(shot, "Blast");
            blast.Collider.radius = 2;
            Assert.Equal(2f, shot.InjectResolveType<IShotRadiusSource>().Radius);
        }

        [Fact]
        public void DraggingTheSelectedCharacterShowsTheFlingAndDash()
        {
            var encounter = AITests.Skirmish();
            var character = encounter.InjectResolveType<CombatSelectionController>().SelectedPlayer;
            var dash = Under<MoveVisualizer>(character, "DashPreview");
            dash.Line = new GameObject("Line");
            dash.Circle = new GameObject("Circle");
            EngineLoop.RunFrame();
            var pointer = new UnityEngine.EventSystems.PointerEventData(null);
            pointer.position = Camera.main.WorldToScreenPoint(character.transform.position + new Vector3(1.5f, 0, 0));
            character.GetComponentInChildren<DragHandler>().OnDrag(pointer);
            EngineLoop.RunFrame();

            var fling = character.GetComponentInChildren<DragVisualizer>().Line;
            Assert.True(fling.activeSelf);
            Assert.Equal(1.5f, fling.transform.localScale.x, 1);
            Assert.True(dash.Line.activeSelf && dash.Circle.activeSelf);
            Assert.True(Vector3.Dot(dash.Circle.transform.position - character.transform.position, Vector3.left) > 0);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // The arena as loading its scene gives it, with a low wall across the friendly side that shows a touch's bounce,
        // once the characters have landed; the friendly character nearest the enemies is selected by a tap.
        static FriendlyCharacter Arena(out CombatEncounter encounter, out BoxCollider wall)
        {
            encounter = AITests.Skirmish(root =>
            {
                // The scene's debug override deals a hand of fireballs.
                var fireballs = ScriptableObject.CreateInstance<SlugPowerSetOverride>();
                var fireball = Resources.Load<SlugPower>("Data/Slugs/SlugPower/InfurnusFireball");
                typeof(SlugPowerSetOverride).GetField("Powers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .SetValue(fireballs, new List<SlugPower> { fireball, fireball, fireball });
                root.AddComponent<CombatEncounterDebugOverride>().FriendlyDeckOverride = fireballs;
            });
            wall = new GameObject("Wall").AddComponent<BoxCollider>();
            wall.size = new Vector3(10, 0.8f, 0.5f);
            wall.transform.position = new Vector3(3, 0.4f, 2);
            wall.gameObject.AddComponent<Wall>();
            wall.gameObject.AddComponent<TouchDetect>().line = wall.gameObject.AddComponent<LineRenderer>();
            EngineLoop.RunFrames(30);
            var shooter = Object.FindObjectsOfType<FriendlyCharacter>().OrderBy(f => f.transform.position.x).Last();
            TestHost.Tap(shooter.GetComponentInChildren<DragHandler>().gameObject);
            return shooter;
        }

        static PlayerTurnUINode Card => Object.FindObjectOfType<IconQueue>().Nodes[0];

        // The arena's ground that a card held at a screen point aims at, as the camera now sees it: the hand aims a little above the touch.
        static Vector3 Ground(Vector2 touch)
        {
            var aim = touch + new Vector2(0f, Resources.Load<CombatConstants>("Constants/CombatConstants").TouchYOffsetInches * Screen.dpi);
            return Physics.RaycastAll(Camera.main.ScreenPointToRay(aim), 100f, 1).First(h => h.collider.GetComponent<TargetableTerrain>()).point;
        }

        // The tapped enemy is shot: the sling's path sweeps pass over characters, the shot's own trigger meets the enemy.
        // The fireball's straight path to the ground behind the wall is cut by it, so it lobs over and lands there.
        [Fact]
        public void ShotsFlyToTheCharacterTheyMeetOrOverAWallToTheGround()
        {
            var shooter = Arena(out var encounter, out _);
            var state = encounter.InjectResolveType<CombatState>();
            var enemy = Object.FindObjectOfType<AICharacter>();
            TestHost.Tap(enemy.gameObject);
            var sling = Object.FindObjectsOfType<KinematicSpawnableShot>().Single(s => s.gameObject.activeInHierarchy);

            Assert.Equal(new[] { enemy.GetComponent<Collider>() }, Flight(sling, out _));
            Assert.True(sling == null);
            Assert.True(sling.Finished.IsResolved());
            Assert.False(state.AnyInterstitialLensesExist);

            var held = TestHost.Hold(Card.gameObject, Card.transform.position, Camera.main.WorldToScreenPoint(new Vector3(3, 0, 5)));
            var aimed = Ground(held.position); // the camera follows the aim
            TestHost.Lift(Card.gameObject, held);
            var lob = GameObject.Find("CustomKinematicSpawableShot").GetComponent<KinematicSpawnableShot>();
            Assert.True(lob.Body.useGravity);
            Assert.Equal(0, state.CurrentState.CurrentMana);
            Assert.True(shooter.GetComponent<PhysicsRig>().CurrentVelocity.z < 0);

            Assert.Equal(new[] { Object.FindObjectOfType<TargetableTerrain>().GetComponent<Collider>() }, Flight(lob, out var landed));
            Assert.True(aimed.z > 2.5f);
            Assert.True(Vector3.Distance(aimed, landed) < 0.2f, landed.ToString());
            Assert.Empty(EngineLoop.Exceptions);
        }

        // A fireball played along open ground flies straight on to its full reach and bursts there on its timer, as far at 30 frames a second as at 60.
        [Fact]
        public void AShotReachesAsFarAtAnyFrameRate()
        {
            float Reach(float frame)
            {
                var shooter = Arena(out _, out _);
                TestHost.Drag(Card.gameObject, Card.transform.position, Camera.main.WorldToScreenPoint(shooter.transform.position + new Vector3(0, 0, -8)));
                var shot = GameObject.Find("CustomKinematicSpawableShot").GetComponent<KinematicSpawnableShot>();
                var from = shot.transform.position;
                Assert.Equal(new Collider[] { null }, Flight(shot, out var end, frame));
                return Vector3.Distance(from, end);
            }
            var at60 = Reach(1f / 60f);
            var step = 8 * Time.fixedDeltaTime; // the straight path's speed
            Assert.InRange(Reach(1f / 30f), at60 - step - 1e-3f, at60 + step + 1e-3f);
        }

        // A ground point under the pointer: the fireball in hand puts its reticule and the camera's aim indicator there; the
        // lob and the sling's line solve for it, the ricochet by the wall; a touch held over the wall shows its bounce.
        [Fact]
        public void PointerAimingFindsTheGroundAndBouncesOffWalls()
        {
            var shooter = Arena(out var encounter, out var wall);
            var controller = encounter.InjectResolveType<CombatSelectionController>();
            var point = new Vector3(5, 0, 1);
            Vector3 Screen() => Camera.main.WorldToScreenPoint(point); // the camera follows the aim
            var card = Card.gameObject;
            var held = TestHost.Hold(card, card.transform.position, Screen());
            EngineLoop.RunFrames(60); // the camera follows the aim and settles

            var indicator = GameObject.Find("AimIndicator");
            Assert.True(Vector3.Distance(Ground(held.position), controller.PlayerAimFocus.Value) < 0.05f);
            Assert.True(indicator.activeSelf);
            Assert.True(Vector3.Distance(controller.PlayerAimFocus.Value, indicator.transform.position) < 0.05f);
            Assert.True(Object.FindObjectOfType<TargetReticule>().ActiveWhenTargeting.activeSelf);
            TestHost.Lift(card, held); // the fireball goes
            EngineLoop.RunFrames(120);
            Assert.False(indicator.activeSelf);
            var touch = wall.GetComponent<TouchDetect>();
            TestHost.Drag(Camera.main.WorldToScreenPoint(new Vector3(3.5f, 0.6f, 1.75f)), Camera.main.WorldToScreenPoint(new Vector3(2.5f, 0.6f, 1.75f)));
            Assert.True(touch.line.enabled);
            EngineLoop.RunFrame();
            Assert.False(touch.line.enabled);
            var along = TestHost.Hold(wall.gameObject, Camera.main.WorldToScreenPoint(new Vector3(1.5f, 0.6f, 1.75f)), Camera.main.WorldToScreenPoint(new Vector3(7.5f, 0.6f, 1.75f)));
            Assert.False(touch.line.enabled); // moved along the wall to its far end, beyond its middle from the slinger: the bounce no longer shows
            TestHost.Lift(wall.gameObject, along);

            var replenish = encounter.InjectResolveType<ISwitchBladeObjectFactory<SlugPower, ISlugPowerGenerator>>().Create(Resources.Load<SlugPower>("Data/Slugs/SlugPower/InfurnusReplenish"));
            var line = Power<KinematicLinearFiringSolution>(encounter);
            line.Shot = ShotPrefab(false);
            foreach (var generator in new[] { replenish.VisGenerator, line })
            {
                var aim = generator.SpawnVisualizer(new VisGeneratorInfo());
                EngineLoop.RunFrame();
                aim.UpdateVisualization(new PointerFiringSolutionRequest { ScreenPosition = Screen(), Shooter = shooter });
                Assert.NotNull(aim.CurrentVisualization.Solution);
                Assert.True(Vector3.Distance(point, aim.CurrentVisualization.WorldTransform.Value.Position) < 0.05f);
            }

            var ricochet = Power<AnglePowerShotGenerator>(encounter);
            ricochet.Shot = Resources.Load<SpawnableShot>("BasicShotPrefabs/Shots/SpawnableLob");
            ricochet.Calculator = ricochet.gameObject.AddComponent<RicochetFiringSolution>();
            EngineLoop.RunFrame();
            ricochet.Calculate(new PointerFiringSolutionRequest { ScreenPosition = Screen(), Shooter = shooter }).Solution.Execute(new FireInstructions());
            var copy = Object.FindObjectsOfType<SpawnableShot>().Single(s => s.name.EndsWith("(Clone)")).GetComponent<Rigidbody>();
            var path = Physics.RaycastAll(new Ray(shooter.ShotOrigin, new Vector3(copy.velocity.x, 0, copy.velocity.z)), 100, 1);
            Assert.Same(wall, path.First(h => h.collider.gameObject != copy.gameObject).collider);

            Assert.Empty(EngineLoop.Exceptions);
        }

        // A power aimed at a set target maps to the targetable ground under it.
        [Fact]
        public void TheTerrainMapperFindsTheGroundUnderASetTarget()
        {
            AITests.Skirmish();
            var enemy = Object.FindObjectOfType<AICharacter>();
            var mapper = new GameObject("Mapper").AddComponent<BRTargetableTerrainShotMapper>();
            var mapped = mapper.TryMapShotTarget(enemy.InjectResolveType<IShotTarget>(), null);
            var under = enemy.transform.position;
            under.y = 0f;
            Assert.True(Vector3.Distance(under, mapped.MappedLocation.Value.CrosshairLocation.Value.Position) < 0.01f);
        }
    }
}
