using System.Collections.Generic;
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

        internal static ShotTarget Target(Component parent, Vector3 at)
        {
            var target = Under<ShotTarget>(parent, "Target");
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

        [Fact]
        public void FiredShotHitsOnContactThenRemovesItself()
        {
            var encounter = Fight();
            var state = encounter.InjectResolveType<CombatState>();
            var solver = Power<KinematicLinearFiringSolution>(encounter);
            solver.Shot = ShotPrefab(false);
            var target = Target(encounter, new Vector3(6, 0, 0));
            solver.Calculate(target, new Shooter(Vector3.zero, 0, null)).Execute(new FireInstructions(target));
            EngineLoop.RunFrame();

            var shot = System.Array.Find(Object.FindObjectsOfType<KinematicSpawnableShot>(), s => s.gameObject.activeSelf);
            Assert.Equal(new Vector3(5, 0, 0), shot.Body.velocity);
            Assert.True(shot.InjectResolveType<IShotOriginProvider>() != null);
            Assert.True(state.AnyInterstitialLensesExist);
            Assert.Same(target, target.TargetCollider.InjectResolveType<IShotTarget>());
            var stand = Target(encounter, new Vector3(6, 0, 2));
            target.Property = stand;
            Assert.Same(stand, target.TargetCollider.InjectResolveType<IShotTarget>());
            var hits = new List<Collider>();
            shot.GetComponent<ExplodeOnContact>().OnShotHitTarget.AddListener(hits.Add);
            shot.SendMessage("OnTriggerEnter", target.TargetCollider);
            EngineLoop.RunFrame();

            Assert.Empty(EngineLoop.Exceptions);
            Assert.Equal(new[] { target.TargetCollider }, hits);
            Assert.True(shot == null);
            Assert.False(shot.Finished.IsPending());
            Assert.False(state.AnyInterstitialLensesExist);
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
        public void CustomShotsExplodeOnWallsOrTimeOut()
        {
            var encounter = Fight();
            var factory = Power<SlugSource>(encounter).InjectResolveType<ISwitchBladeObjectFactory<CustomizableKinematicShotInfo, KinematicSpawnableShot>>();
            var info = new CustomizableKinematicShotInfo(Vector3.up, 0.3f, Vector3.forward * 3, null, false, true, 0.5f, new FireInstructions());
            var shot = factory.Create(info);
            var hits = new List<Collider>();
            shot.GetComponent<ExplodeOnContact>().OnShotHitTarget.AddListener(hits.Add);

            Assert.Equal(0.3f, shot.GetComponent<SphereCollider>().radius);
            Assert.Equal(Vector3.forward * 3, shot.Body.velocity);
            Assert.True(shot.TryGetProperty(out IShotKnockbackOverride knockback));
            Assert.Equal(Vector3.forward, knockback.CalculateInstructions(null).ShotDirection);
            var bouncing = factory.Create(info);
            var wall = Under<BoxCollider>(encounter, "Wall");
            wall.gameObject.AddComponent<Wall>();
            bouncing.SendMessage("OnTriggerEnter", (Collider)wall);
            EngineLoop.RunFrames(40);

            Assert.Empty(EngineLoop.Exceptions);
            Assert.True(bouncing == null);
            Assert.Equal(new Collider[] { null }, hits);
            Assert.True(shot == null);
            Assert.Empty(EngineLoop.Exceptions);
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
        public void BasicRecipePowerMapsThePathAndReportsKnockback()
        {
            var encounter = Fight();
            var factory = encounter.InjectResolveType<ISwitchBladeObjectFactory<SlugPower, ISlugPowerGenerator>>();
            var power = (BRSlugPower)factory.Create(Resources.Load<SlugPower>("Data/Slugs/SlugPower/InfurnusFireball"));
            var shooter = Rig(encounter, Vector3.zero);
            shooter.GetComponent<Rigidbody>().useGravity = false;
            var target = Target(encounter, new Vector3(0, 0, 6));

            Assert.Equal(12f, power.EffectiveRadius);
            Assert.Equal(3f, power.EffectiveSplashRadius);
            Assert.Equal(0.5f, power.EffectiveSplashThickness);
            Assert.Null(power.Calculate(Target(encounter, new Vector3(0, 0, 1.5f)), new Shooter(Vector3.zero, 0.5f, null)));
            Assert.Null(power.Calculate(Target(encounter, new Vector3(0, 0, 13)), new Shooter(Vector3.zero, 0.5f, null)));
            power.Calculate(target, new Shooter(Vector3.zero, 0.5f, null)).Execute(new FireInstructions(null, shooter));

            var shot = GameObject.Find("CustomKinematicSpawableShot").GetComponent<KinematicSpawnableShot>();
            Assert.Equal(new Vector3(0, 0, 8), shot.Body.velocity);
            Assert.Equal(0.7f, shot.transform.position.z, 3);
            Assert.Contains(shot.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("BaseKinematicSpawnableShot"));
            Assert.True(shooter.CurrentVelocity.z < 0);
            Assert.Empty(EngineLoop.Exceptions);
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

            var power = Resources.Load<SlugPower>("Data/Slugs/SlugPower/InfurnusFlameWall");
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
        public void GroundTargetsAndRicochetsNeedPhysicsHits()
        {
            var encounter = Fight();
            var generator = Under<AnglePowerShotGenerator>(encounter, "Ricochet");
            generator.Shot = Resources.Load<SpawnableShot>("BasicShotPrefabs/Shots/SpawnableLob");
            generator.Calculator = generator.gameObject.AddComponent<RicochetFiringSolution>();
            generator.MaxRadius = 10;
            EngineLoop.RunFrame();
            var shooter = new Shooter(Vector3.zero, 0.5f, null);
            Assert.Null(generator.Calculate(Target(encounter, new Vector3(0, 0, 20)), shooter));
            Assert.Null(generator.Calculate(Target(encounter, new Vector3(0, 0, 5)), shooter));

            var ground = generator.GetComponent<TargetGround>();
            Collider probe = null;
            bool enabledDuringCheck = false;
            ground.CreateRequest(new Vector3(2, 0, 3), t => { probe = t.TargetCollider; enabledDuringCheck = probe.enabled; });
            Assert.True(enabledDuringCheck);
            Assert.False(probe.enabled);
            Assert.Equal(new Vector3(2, 0.25f, 3), probe.transform.position);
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

            var power = (BRSlugPower)encounter.InjectResolveType<ISwitchBladeObjectFactory<SlugPower, ISlugPowerGenerator>>()
                .Create(Resources.Load<SlugPower>("Data/Slugs/SlugPower/InfurnusFireball"));
            var radial = power.SpawnVisualizer(new VisGeneratorInfo());
            EngineLoop.RunFrame();
            radial.UpdateVisualization(new PointerFiringSolutionRequest { ScreenPosition = new Vector3(5, 5, 0), Shooter = new Shooter(Vector3.zero, 0.5f, null) });
            EngineLoop.RunFrame();
            Assert.Null(radial.CurrentVisualization);
            Assert.Null(((ITargetReticuleInfo)radial).TargetReticuleInfo);
            Assert.False(((Component)radial).GetComponentInChildren<TargetReticule>().ActiveWhenTargeting.activeSelf);
            Assert.False(((Component)radial).GetComponentInChildren<SplashThicknessUI>().ScaleAndPositionWithRadius.activeSelf);
            var preview = Under<TouchDetect>(encounter, "BounceWall");
            preview.line = preview.gameObject.AddComponent<LineRenderer>();
            EngineLoop.RunFrame();
            Assert.False(preview.line.enabled);
            radial.Finish();
            EngineLoop.RunFrame();
            Assert.True((Component)radial == null);
            Assert.True(visualizer == null);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // No power asset pairs a directional mapper with splash parts; one is put together from the Resources parts as a power prefab would list them.
        [Fact]
        public void DirectionalLobPowerAimsAtTheGroundPointUnderThePointer()
        {
            var encounter = Fight();
            Camera.main.transform.position = new Vector3(0, 10, 0);
            Camera.main.transform.rotation = Quaternion.Euler(90, 0, 0);
            var power = Power<BRSlugPower>(encounter);
            foreach (var (field, part) in new[] { ("ShotMapperPrefabs", "DirectionalShotMapper"), ("PathGeneratorPrefabs", "LobPath"), ("PowerComponentPrefabs", "FireballBurst") })
                ((List<GameObject>)typeof(BRSlugPower).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(power)).Add(Resources.Load<GameObject>("SlugPowerPrefabs/Parts/" + part));
            EngineLoop.RunFrame();
            var aim = power.SpawnVisualizer(new VisGeneratorInfo());
            EngineLoop.RunFrame();
            var shooter = new Shooter(new Vector3(0, 0.5f, 0), 0.5f, null);
            aim.UpdateVisualization(new PointerFiringSolutionRequest { ScreenPosition = Camera.main.WorldToScreenPoint(new Vector3(0, 0.5f, 6)), Shooter = shooter });
            EngineLoop.RunFrame();

            Assert.NotNull(aim.CurrentVisualization.Solution);
            Assert.Equal(10f, ((ITargetUIInfo)aim).TargetUIInfo.Value.Radius);
            Assert.Equal(new Vector3(0, 0.5f, 0), ((ITargetUIInfo)aim).TargetUIInfo.Value.Origin);
            Assert.Equal<IShooter>(shooter, ((IShooterSource)aim).Shooter);
            var strip = ((Component)aim).GetComponentInChildren<SplashThicknessUI>().ScaleAndPositionWithRadius.transform;
            Assert.True(strip.gameObject.activeSelf);
            Assert.Equal(0.5f, strip.localScale.x, 3);
            Assert.Equal(5.3f, strip.localScale.z, 1);
            Assert.True(Vector3.Distance(Vector3.forward, strip.forward) < 1e-3f);

            Assert.Null(power.Calculate(Target(encounter, new Vector3(0, 0, 11)), shooter));
            Assert.Null(power.Calculate(Target(encounter, new Vector3(0, 0, 1.5f)), shooter));
            power.Calculate(Target(encounter, new Vector3(3, -2, 4)), shooter).Execute(new FireInstructions());
            var lob = GameObject.Find("CustomKinematicSpawableShot").GetComponent<KinematicSpawnableShot>();
            Assert.True(lob.Body.useGravity);
            Assert.Equal(lob.Body.velocity.y, new Vector2(lob.Body.velocity.x, lob.Body.velocity.z).magnitude, 3);
            Assert.Equal(0.75f, lob.Body.velocity.x / lob.Body.velocity.z, 3);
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
        public void ClickingAnEnemyFiresTheSelectedCharactersBasicShot()
        {
            var encounter = AITests.Skirmish();
            var enemy = Object.FindObjectOfType<AICharacter>();
            var click = enemy.gameObject.AddComponent<TrySelectTargetOnClick>();
            EngineLoop.RunFrame();
            var selected = encounter.InjectResolveType<CombatSelectionController>().SelectedPlayer;
            var resources = encounter.InjectResolveType<CombatState>().StateForCharacter(selected).Resources;
            var shots = resources.RemainingShots;

            click.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
            Assert.Equal(shots - 1, resources.RemainingShots);
            Assert.Contains(Object.FindObjectsOfType<KinematicSpawnableShot>(), s => s.gameObject.activeInHierarchy);
            Assert.Empty(EngineLoop.Exceptions);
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
    }
}