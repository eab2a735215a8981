/*
 * Registers the dependency bindings for a combat encounter in a Zenject container, then adds the
 * camera-tools and A* installers to the same container. Scene-wide objects such as the encounter,
 * resolution, special-move HUD and scroll agent are found by scanning the loaded scene. Other
 * objects are created or found on demand for each object that receives injection. One
 * CombatSelectionController backs many interfaces through lookups and builds per-player delegates.
 * A private FiringSolutionFactory keeps one cached generator per BasicShotInfo and serves several
 * factory contracts plus prewarming. A private radial calculator estimates how far a position is
 * from a target's effective radius.
 */
using UnityEngine;
using Zenject;
using System.Collections.Generic;
using System.Linq;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.Lenses;
using DALRARA.SwitchBlade.CameraTools;


public class CombatEncounterZenjectInstaller : Installer {
    public override void InstallBindings() {
        Container.Bind<GameObjectInstantiator>().ToSingle();
        Container.Bind<SimplePrefabFactory>().ToSingle<SimplePrefabFactory>();

        // This is a single-method binding, so the scene scan runs once and every resolve of
        // CombatEncounter gets that result. FindObjectOfType returns null when no active instance
        // exists.
        Container.Bind<CombatEncounter>().ToSingleMethod<CombatEncounter>(
            (context) => {
                return Object.FindObjectOfType<CombatEncounter>();
            }
        );

        // Resources.Load takes a path relative to a Resources folder and returns null if no asset
        // of that type is there.
        Container.Bind<CombatConstants>().ToSingleMethod<CombatConstants>(
            (context) => {
                return Resources.Load<CombatConstants>("Constants/CombatConstants");
            }
        );

        // A lookup sends ITeamInfoSource to the CombatEncounter binding above, so both contracts
        // share the same scene object.
        Container.Bind<ITeamInfoSource>().ToLookup<CombatEncounter>();

        
        // ToMethod runs on every resolve, so each consumer gets a new list from a new scene scan.
        // Spawn points added later are included, and inactive ones are not.
        Container.Bind<List<PlayerSpawnPoint>>().ToMethod<List<PlayerSpawnPoint>>(
            (context) => {
                return Object.FindObjectsOfType<PlayerSpawnPoint>().ToList();
            }
        );

        Container.Bind<List<PlayerSpawnSet>>().ToMethod<List<PlayerSpawnSet>>(
            (context) => {
                return Object.FindObjectsOfType<PlayerSpawnSet>().ToList();
            }
        );

        // Built per injection around the receiving component's transform and the configured
        // expected player radius. When the receiver is not a Component, for example a plain C#
        // object, the binding yields null.
        Container.Bind<SpawnPointSelector>().ToMethod<SpawnPointSelector>(
             (context) => {
                 if (context.ObjectInstance is Component) {
                     return Container.Instantiate<SpawnPointSelector>(((Component)context.ObjectInstance).transform, Container.Resolve<CombatConstants>().ExpectedPlayerRadius);
                 }
                 return null;
             }
        );

        Container.BindSwitchBladeObjectFactory<FriendlyCharacter.FriendlyCharacterInfo, FriendlyCharacter>().ToSingle<FriendlyCharacter.Factory>();
        Container.BindSwitchBladeObjectFactory<AICharacter.AICharacterInfo, AICharacter>().ToSingle<AICharacter.Factory>();

        // The existing scene CombatState is reused when there is one. Otherwise a new GameObject
        // named "CombatState" is created once and given the component, and that instance is shared
        // from then on.
        Container.Bind<CombatState>().ToSingleMethod<CombatState>(
            (context) => {
                CombatState result = Object.FindObjectOfType<CombatState>();
                if (result != null) { return result; }
                UnityEngine.GameObject obj = Container.Resolve<IInstantiator>().InstantiateGameObject("CombatState");
                return obj.AddComponent<CombatState>();
            }
        );
        
        Container.Bind<IRoundSequenceController>().ToSingle<RoundSequenceManager>();
        Container.Bind<CombatResolution>().ToSingleMethod<CombatResolution>(
            (cont) => {
                return Object.FindObjectOfType<CombatResolution>();
            }
        );
        
        Container.Bind<IPendingCombatEncounterCanceller>().ToLookup<CombatResolution>();
        
        Container.Bind<Rigidbody>().ToComponentInParent();
        Container.Bind<Collider>().ToComponentInParent();
        Container.Bind<FriendlyCharacter>().ToPropertyInParent();
        // The two HPModule bindings have opposite conditions, so exactly one applies to any
        // injection. DescribeHitpoints takes the parent-based lookup, and every other receiver
        // takes the same-object lookup.
        Container.Bind<HPModule>().ToPropertyInParent().WhenInjectedInto<DescribeHitpoints>();
        Container.Bind<HPModule>().ToPropertyInSameObject().WhenNotInjectedInto<DescribeHitpoints>();
        Container.Bind<IPhysicalHPModule>().ToPropertyInSameObject();
        Container.Bind<IPhysicsActor>().ToPropertyInSameObject();
        Container.Bind<IKnockbackTarget>().ToPropertyInSameObject();
        Container.Bind<IShotTarget>().ToPropertyInParent();
        Container.Bind<IShooterSource>().ToPropertyInParent();
        Container.Bind<IBarrier>().ToPropertyInParent();
        Container.Bind<IShotResultGenerator>().ToComponentInSameObject();
        Container.Bind<IShotGuidance>().ToComponentInSameObject();
        Container.Bind<IShot>().ToComponentInParent();
        Container.Bind<ICharacterTracker>().ToComponentInParent();
        Container.Bind<SlugEffectTracker>().ToComponentInParent();
        
        Container.Bind<ILensFactory<FrictionLens>>().ToPropertyInSameObject();
        Container.Bind<ILensFactory<BounceLens>>().ToPropertyInSameObject();
        
        // A single CombatSelectionController is created on a new GameObject named
        // "PlayerTurnManager".
        Container.Bind<CombatSelectionController>().ToSingleGameObject<CombatSelectionController>("PlayerTurnManager");
        
        // All seven lookups below send these interfaces to that one controller, so any selection,
        // aiming or HUD state it holds is shared across them.
        Container.Bind<ISlugPowerPrewarmer>().ToLookup<CombatSelectionController>();
        Container.Bind<ISpecialMoveHUDInfo>().ToLookup<CombatSelectionController>();
        Container.Bind<IPlayerIsAiming>().ToLookup<CombatSelectionController>();
        Container.Bind<ISelectedPlayer>().ToLookup<CombatSelectionController>();
        Container.Bind<ISpecialMoveDelegate>().ToLookup<CombatSelectionController>();
        Container.Bind<ITargetablePlayers>().ToLookup<CombatSelectionController>();
        Container.Bind<IMinDistanceFromTargetInfo>().ToLookup<CombatSelectionController>();
        
        // Each resolve asks the controller for a new drag delegate. ChangeMemberType reuses the
        // current injection context and changes only the requested type, so FriendlyCharacter
        // resolves through its own binding as seen from the same receiver, and the delegate
        // belongs to that receiver's player.
        Container.Bind<IPlayerDragDelegate>().ToMethod<IPlayerDragDelegate>(
            (diContext) => {
                CombatSelectionController selectionController = diContext.Container.Resolve<CombatSelectionController>();
                FriendlyCharacter player = (FriendlyCharacter)diContext.Container.Resolve(diContext.ChangeMemberType(typeof(FriendlyCharacter)));
                return selectionController.CreateDragDelegate(player);
            }
        );
        
        // Uses the same context-reuse step as the drag delegate, so each receiver gets HUD info
        // for the FriendlyCharacter found from its own position.
        Container.Bind<IPlayerHUDInfo>().ToMethod<IPlayerHUDInfo>(
            (diContext) => {
                CombatSelectionController selectionController = diContext.Container.Resolve<CombatSelectionController>();
                FriendlyCharacter player = (FriendlyCharacter)diContext.Container.Resolve(diContext.ChangeMemberType(typeof(FriendlyCharacter)));
                return selectionController.CreateHudInfo(player);
            }
        );
        
        
        // Limited to FriendlyCharacter receivers. The receiver is cast directly as the player
        // instead of being looked up.
        Container.Bind<IPlayerSelectionDelegate>().ToMethod<IPlayerSelectionDelegate>(
            (diContext) => {
                CombatSelectionController selectionController = diContext.Container.Resolve<CombatSelectionController>();
                FriendlyCharacter player = (FriendlyCharacter)diContext.ObjectInstance;
                return selectionController.CreateSelectionDelegate(player);
            }
        ).WhenInjectedInto<FriendlyCharacter>();
        
        
        // The getter first resolves IShotTarget in the current context, then has the controller
        // wrap that target in a selection delegate.
        Container.Bind<IShotTargetSelectionDelegate>().ToGetter<IShotTarget>(
            (targ) => {
                CombatSelectionController selectionController = Container.Resolve<CombatSelectionController>();
                return selectionController.CreateTargetDelegate(targ);                                
            }
        );
        
        Container.BindSwitchBladeObjectFactory<PlayerTurnUINode.PlayerTurnUINodeInfo, PlayerTurnUINode>().ToSingle<PlayerTurnUINode.Factory>();
        Container.BindSwitchBladeObjectFactory<SpecialMoveHUDIcon.SpecialMoveHUDIconInfo, SpecialMoveHUDIcon>().ToSingle<SpecialMoveHUDIcon.Factory>();
        Container.BindSwitchBladeObjectFactory<DragHandler, DragVisualizer>().ToSingle<DragVisualizer.Factory>();
        
        Container.BindSwitchBladeObjectFactory<SpawnableKick.SpawnableKickConfig, SpawnableKick>().ToSingle<SpawnableKick.Factory>();
        Container.Bind<SpawnableKick>().ToPropertyInSameObject();
        
        Container.Bind<AttachToCharacter>().ToComponentInParent();


        
        // Get-or-add: an existing listener on the collider's object is reused, so resolving it
        // repeatedly never stacks duplicate components.
        Container.Bind<PhysicsContactListener3D>().ToGetter<Collider>(
            (Collider col) => {
               var result = col.GetComponent<PhysicsContactListener3D>();
               if (result == null) {
                    return col.gameObject.AddComponent<PhysicsContactListener3D>();
               }
               return result;

            }

        );

        Container.Bind<PhysicsRigContactSensor>().ToGetter<Collider>(
            (Collider col) => {
               var result = col.GetComponent<PhysicsRigContactSensor>();
               if (result == null) {
                    return col.gameObject.AddComponent<PhysicsRigContactSensor>();
               }
               return result;
            }
        );

        // PhysicsZoneHandler3D<PhysicsRig> is served by the sensor resolved through the get-or-add
        // getter above.
        Container.Bind<PhysicsZoneHandler3D<PhysicsRig>>().ToLookup<PhysicsRigContactSensor>();

        Container.Bind<TargetDesignator>().ToComponentInParent();
        // Opposite conditions again: when a TargetDesignator can be resolved it supplies the
        // contact list. Otherwise each injection gets its own new wrapper.
        Container.Bind<IValidContactList<PhysicsRig>>().ToLookup<TargetDesignator>().WhenContainerCanResolve<TargetDesignator>();
        Container.Bind<IValidContactList<PhysicsRig>>().ToTransient<ValidContactListWrapper<PhysicsRig>>().WhenContainerCantResolve<TargetDesignator>();
        
        
        Container.Bind<SlugEffectContactSensor>().ToGetter<Collider>(
            (Collider col) => {
                var result = col.GetComponent<SlugEffectContactSensor>();
                if (result == null) {
                    return col.gameObject.AddComponent<SlugEffectContactSensor>();
                }
                return result;
            }
        );
        
        Container.Bind<PhysicsZoneHandler3D<SlugEffectTracker>>().ToLookup<SlugEffectContactSensor>();
        // Unlike the PhysicsRig case, SlugEffectTracker contact lists are always new wrappers,
        // with no designator check.
        Container.Bind<IValidContactList<SlugEffectTracker>>().ToTransient<ValidContactListWrapper<SlugEffectTracker>>();

        // Binding ToSingle with the same concrete type shares one instance. These three contracts,
        // and the heuristic factory bound further down, all reach the same FiringSolutionFactory
        // and therefore the same cache of generators.
        Container.BindSwitchBladeObjectFactory<BasicShotAndVisGeneratorInfo, IVisualizedSpecifiedFiringSolutionCalculator>().ToSingle<FiringSolutionFactory>();
        Container.BindSwitchBladeObjectFactory<BasicShotAndVisGeneratorInfo, ISpecifiedFiringSolutionCalculator>().ToSingle<FiringSolutionFactory>();
        Container.Bind<IBasicShotPrewarmer>().ToSingle<FiringSolutionFactory>();

        // Slug model creation and slug prewarming likewise share one Slug.ModelFactory.
        Container.BindSwitchBladeObjectFactory<Slug, Transform, GameObject>().ToSingle<Slug.ModelFactory>();
        Container.Bind<ISlugPrewarmer>().ToSingle<Slug.ModelFactory>();

        // Each recipe stage receives, as a list, every matching component on the receiver's own
        // object.
        Container.Bind<List<IBasicRecipeShotMapper>>().ToComponentsInSameObject();
        
        Container.Bind<List<IBasicRecipePathGenerator>>().ToComponentsInSameObject();
        
        Container.Bind<List<IBasicRecipePathCondition>>().ToComponentsInSameObject();
        
        Container.Bind<List<IBasicRecipeShotPostProcessor>>().ToComponentsInSameObject();
        
        Container.Bind<List<IBasicRecipeTargetCondition>>().ToComponentsInSameObject();
        
        Container.Bind<List<IBasicRecipeKnockbackGenerator>>().ToComponentsInSameObject();
        
        Container.Bind<List<IBasicRecipeVisPostProcessor>>().ToComponentsInSameObject();
        
        Container.Bind<List<ISplashDamageThicknessSource>>().ToComponentsInSameObject();
        
        Container.Bind<List<IEffectiveRadiusSource>>().ToComponentsInSameObject();
        
        Container.BindSwitchBladeObjectFactory<SlugPower, ISlugPowerGenerator>().ToSingle<SlugPowerPrefabGenerator.Factory>();

        // Both kinematic shot factories are transient, so each receiver gets its own factory
        // instance.
        Container.Bind<KinematicSpawnableShot.Factory>().ToTransient();
		Container.BindSwitchBladeObjectFactory<CustomizableKinematicShotInfo, KinematicSpawnableShot>().ToTransient<KinematicSpawnableShot.CustomKinematicShotFactory>();

        Container.Bind<TargetableTerrain>().ToComponentInSameObject();

        Container.Bind<IFlightPathSource>().ToPropertyInParent();
        
        Container.Bind<IShotKnockbackOverride>().ToPropertyInParent();
        
        Container.Bind<ITargetReticuleInfo>().ToPropertyInParent();
        Container.Bind<IEffectiveRadiusSource>().ToPropertyInParent();
        Container.Bind<ISplashDamageRadiusSource>().ToPropertyInParent();
        Container.Bind<ISplashDamageThicknessSource>().ToPropertyInParent();
        Container.Bind<IPointerFiringSolutionVisGenerator>().ToPropertyInSameObject();
        Container.Bind<ISpecifiedFiringSolutionVisGenerator>().ToPropertyInSameObject();
        Container.Bind<IPointerFlightPathCalculator>().ToPropertyInParent();
        Container.Bind<IPointerFiringSolutionCalculator>().ToPropertyInParent();
        Container.Bind<ISpecifiedFiringSolutionCalculator>().ToPropertyInParent();
        Container.Bind<Slug>().ToPropertyInParent();

        // Each resolve instantiates a new RadialShotVisualizer prefab under the receiver's
        // transform. Passing false to SetParent keeps the prefab's local pose instead of its world
        // pose. InitializeChildren runs before the property lookup, so the calculator is
        // initialized when it is returned. The cast to Component throws for non-component
        // receivers, but the condition restricts receivers to the four listed component types.
        Container.Bind<IVisualizedPointerFiringSolutionCalculator>().ToMethod<IVisualizedPointerFiringSolutionCalculator>(
            (context) => {
                Component comp = (Component)context.ObjectInstance;
                GameObject obj = GameObject.Instantiate((GameObject)Resources.Load("ProgrammerPrefabs/RadialShotVisualizer"));
                obj.transform.SetParent(comp.transform, false);
                IInitializableExtensions.InitializeChildren(obj);
                IVisualizedPointerFiringSolutionCalculator result;
                obj.TryGetProperty<IVisualizedPointerFiringSolutionCalculator>(out result);
                return result;
            }
        ).WhenInjectedInto(new System.Type[] {typeof(AnglePowerShotGenerator), typeof(KinematicLobFiringSolution), typeof(KinematicLinearFiringSolution), typeof(BRSlugPower)});
        
        // Same steps as the radial visualizer, using the BasicShotVisualizer prefab and returning
        // a specified-solution calculator instead.
        Container.Bind<IVisualizedSpecifiedFiringSolutionCalculator>().ToMethod<IVisualizedSpecifiedFiringSolutionCalculator>(
            (context) => {
                Component comp = (Component)context.ObjectInstance;
                GameObject obj = GameObject.Instantiate((GameObject)Resources.Load("ProgrammerPrefabs/BasicShotVisualizer"));
                obj.transform.SetParent(comp.transform, false);
                IInitializableExtensions.InitializeChildren(obj);
                IVisualizedSpecifiedFiringSolutionCalculator result;
                obj.TryGetProperty<IVisualizedSpecifiedFiringSolutionCalculator>(out result);
                return result;
            }
        ).WhenInjectedInto(new System.Type[] { typeof(AnglePowerShotGenerator), typeof(KinematicLobFiringSolution), typeof(KinematicLinearFiringSolution), typeof(BRSlugPower)});
        
        Container.BindSwitchBladeObjectFactory<Transform, VisGeneratorInfo, RadialShotVisualizer>().ToSingle<RadialShotVisualizer.StraightRadialPathVisFactory>();

        Container.BindSwitchBladeObjectFactory<BasicShotInfo, ISpecifiedSlugPowerGenerator>().ToSingle<SpecifiedFiringSolution.Factory>();


        Container.BindSwitchBladeObjectFactory<TractorBeam.TractorBeamInfo, TractorBeam>().ToSingle<TractorBeam.Factory>();


        // A new RadialHeuristicCalculator.Factory is built around the resolved radius source. The
        // binding applies only when an IEffectiveRadiusSource can be resolved, so there is no
        // factory without a radius.
        Container.BindSwitchBladeObjectFactory<IShotTarget, IPathfindingHeuristicCalculator>().ToGetter<IEffectiveRadiusSource>((src) => {return new RadialHeuristicCalculator.Factory(src);}).WhenContainerCanResolve<IEffectiveRadiusSource>();

        Container.BindSwitchBladeObjectFactory<SpecifiedShotHeuristicRequest, IPathfindingHeuristicCalculator>().ToSingle<FiringSolutionFactory>();

        Container.Bind<IShotOriginProvider>().ToPropertyInParent();
        Container.Bind<IShotHitTargetDispatcher>().ToPropertyInParent();
        Container.Bind<CollectibleSequence>().ToPropertyInParent();

        // Collects Collectible components on the receiver and its children into a new list.
        // Non-component receivers get an empty list instead of null.
        Container.Bind<List<Collectible>>().ToMethod<List<Collectible>>(
            (context) => {
                List<Collectible> result = new List<Collectible>();
                if ((context.ObjectInstance is Component)) {
                    ((Component)context.ObjectInstance).GetComponentsInChildren<Collectible>(result);
                }
                return result;
            }
        );

		Container.Bind<SpecialMoveHUD>().ToSingleMethod<SpecialMoveHUD>(
            (diContext) => {
                return Object.FindObjectOfType<SpecialMoveHUD>();
            }
        );
        
        Container.Bind<IIconQueueDataSource>().ToPropertyInParent();
        Container.Bind<ITargetUIInfo>().ToPropertyInParent();
        Container.Bind<ISplashDamageUIInfo>().ToPropertyInParent();
        Container.Bind<ISplashThicknessUIInfo>().ToPropertyInParent();
        Container.Bind<PlayerTurnUINode>().ToComponentInParent();
        Container.Bind<IPlayerTurnUINodeDataSource>().ToPropertyInParent();
        

        Container.Bind<List<KillArea>>().ToMethod<List<KillArea>>(
            (context) => {
                return Object.FindObjectsOfType<KillArea>().ToList();
            }
        );
        Container.Bind<IAnglePowerFiringSolutionCalculator>().ToPropertyInSameObject();
        Container.Bind<AnglePowerShotGenerator>().ToPropertyInSameObject();

        // For angle-power calculators, the radius is copied from the shot's SphereCollider when
        // the binding resolves. A later change to the collider's radius does not reach this
        // source.
        Container.Bind<IShotRadiusSource>().ToGetter<AnglePowerShotGenerator>(
            (obj) => {
                ShotRadiusSource src = new ShotRadiusSource();
                src.Radius = obj.Shot.GetComponent<SphereCollider>().radius;
                return src;
            }
        ).WhenInjectedInto<IAnglePowerFiringSolutionCalculator>();

        // Every other receiver uses this fallback order: an IShotRadiusSource property on its
        // object, then a live wrapper around its own SphereCollider, then null.
        Container.Bind<IShotRadiusSource>().ToMethod<IShotRadiusSource>(
            (context) => {
                Component comp = (context.ObjectInstance as Component);
                if (comp != null) {
                    IShotRadiusSource radSrc;
                    if (comp.gameObject.TryGetProperty<IShotRadiusSource>(out radSrc)) {
                        if (radSrc != null) {
                            return radSrc;
                        }
                    }

                    SphereCollider col = comp.GetComponent<SphereCollider>();
                    if (col != null) {
                        return new SphereColliderShotRadiusSource(col);
                    }
                }
                return null;
            }
        ).WhenNotInjectedInto<IAnglePowerFiringSolutionCalculator>();

        // One factory builds a pooling root, and the other builds a pooling service under a given
        // Transform.
        Container.BindSwitchBladeObjectFactory<PoolingService>().ToSingle<PoolingService.RootObjectFactory>();
		Container.BindSwitchBladeObjectFactory<Transform, PoolingService>().ToSingle<PoolingService.Factory>();

        // The scene's ScrollAgent is supplied only to CombatScrollService. Other receivers cannot
        // resolve it through this binding.
        Container.Bind<ScrollAgent>().ToSingleMethod<ScrollAgent>(
            (cont) => {
                return Object.FindObjectOfType<ScrollAgent>();
            }
        ).WhenInjectedInto<CombatScrollService>();

        Container.Bind<CombatScrollService>().ToSingle();

        // The nested installers add their bindings to this same container after everything above
        // is registered.
        Container.Install<ZenjectCameraToolsInstaller>();
        Container.Install<AStarProZenjectInstaller>();


    }
    
    
    
    /// <summary>
    /// Pathfinding heuristic: the straight-line distance from a position to the target collider's
    /// transform, less the effective radius, and never below zero.
    /// </summary>
    private class RadialHeuristicCalculator : IPathfindingHeuristicCalculator {
        private IShotTarget Target;
        private IEffectiveRadiusSource Radius;
        
        public RadialHeuristicCalculator(IShotTarget t, IEffectiveRadiusSource radius) {
            Target = t;
            Radius = radius;
        }
        
        /// <summary>
        /// Example: with the target 10 units away and an effective radius of 3, the estimate is 7.
        /// At 2 units away the estimate is clamped to 0. With no radius value the estimate is
        /// always 0.
        /// </summary>
        public float EstimateDistance(Vector3 fromPosition)
        {
            if (Radius.EffectiveRadius.HasValue) {
                return Mathf.Max(0, Vector3.Distance(fromPosition, Target.TargetCollider.transform.position) - Radius.EffectiveRadius.Value);
            } else {
                return 0;
            }
        }
        
        /// <summary>
        /// Holds one radius source and pairs it with each target it is given, so every calculator
        /// from one factory shares that radius source.
        /// </summary>
        public class Factory : ISwitchBladeObjectFactory<IShotTarget, IPathfindingHeuristicCalculator> {
            private IEffectiveRadiusSource Radius;
            
            public Factory(IEffectiveRadiusSource radius) {
                Radius = radius;
            }
            
            public IPathfindingHeuristicCalculator Create(IShotTarget param) {
                return new RadialHeuristicCalculator(param, Radius);
            }
            
        }
        
    }
    
    /// <summary>
    /// Keeps around maps of info to already generated firing solutions.
    /// </summary>
    private class FiringSolutionFactory : IBasicShotPrewarmer,
                                          ISwitchBladeObjectFactory<BasicShotAndVisGeneratorInfo, ISpecifiedFiringSolutionCalculator>,
                                          ISwitchBladeObjectFactory<SpecifiedShotHeuristicRequest, IPathfindingHeuristicCalculator>,
                                          ISwitchBladeObjectFactory<BasicShotAndVisGeneratorInfo, IVisualizedSpecifiedFiringSolutionCalculator> {
        /// <summary>
        /// The "BasicShots" GameObject is created once in the constructor and holds every generator
        /// this factory creates as a child.
        /// </summary>
        private Transform Parent;
        private ISlugPrewarmer SlugPrewarmer;
        private ISwitchBladeObjectFactory<BasicShotInfo, ISpecifiedSlugPowerGenerator> BasicShotFactory;
        
        /// <summary>
        /// Maps each BasicShotInfo to its generator, using BasicShotInfo's equality and hash, so
        /// equal infos share one generator. Entries are never removed here.
        /// </summary>
        private Dictionary<BasicShotInfo, ISpecifiedSlugPowerGenerator> Solutions = new Dictionary<BasicShotInfo, ISpecifiedSlugPowerGenerator>();
        
        /// <summary>
        /// When no ISlugPrewarmer is bound, slugPrewarmer stays null and prewarming skips the slug
        /// step.
        /// </summary>
        public FiringSolutionFactory(IInstantiator instantiator,
                                     ISwitchBladeObjectFactory<BasicShotInfo, ISpecifiedSlugPowerGenerator> basicShotFactory,
                                     [SwitchBladeInjectOptional] ISlugPrewarmer slugPrewarmer = null) {
            GameObject parentObj = instantiator.InstantiateGameObject("BasicShots");
            Parent = parentObj.transform;
            BasicShotFactory = basicShotFactory;
            SlugPrewarmer = slugPrewarmer;
        }
        
        /// <summary>
        /// The explicit implementation returns the cached generator's own calculator, so every
        /// caller with an equal info shares that calculator.
        /// </summary>
        ISpecifiedFiringSolutionCalculator IFactory<BasicShotAndVisGeneratorInfo, ISpecifiedFiringSolutionCalculator>.Create(BasicShotAndVisGeneratorInfo param) {
            return GetOrCreateSolution(param.BasicShotInfo).Calculator;
        }

        /// <summary>
        /// The heuristic comes from the cached generator's heuristic factory, applied to the
        /// requested target. Each call yields a new calculator.
        /// </summary>
        IPathfindingHeuristicCalculator IFactory<SpecifiedShotHeuristicRequest, IPathfindingHeuristicCalculator>.Create(SpecifiedShotHeuristicRequest param) {
            return GetOrCreateSolution(param.Info).HeuristicCalculator.Create(param.Target);
        }

        /// <summary>
        /// The generator is shared, but each call spawns a new visualizer configured by the given
        /// VisGeneratorInfo.
        /// </summary>
        public IVisualizedSpecifiedFiringSolutionCalculator Create(BasicShotAndVisGeneratorInfo info) {
            return GetOrCreateSolution(info.BasicShotInfo).VisGenerator.SpawnVisualizer(info.VisGeneratorInfo);
        }
        
        /// <summary>
        /// On a cache miss the generator is created, cast to Component, reparented under Parent
        /// with its local pose kept, and stored. A generator that is not a Component would make the
        /// cast throw before it is cached.
        /// </summary>
        private ISpecifiedSlugPowerGenerator GetOrCreateSolution(BasicShotInfo info) {
            if (Solutions.ContainsKey(info)) {
                return Solutions[info];
            } else {
                ISpecifiedSlugPowerGenerator gen =  BasicShotFactory.Create(info);
                Component comp = (Component)gen;
                comp.transform.SetParent(Parent, false);
                Solutions.Add(info, gen);
                return gen;
            }
        }

        /// <summary>
        /// Prewarming creates and caches the generator ahead of first use, then prewarms the info's
        /// slug when a prewarmer is present.
        /// </summary>
        public void PrewarmBasicShot(BasicShotInfo info) {
            GetOrCreateSolution(info);
            if (SlugPrewarmer != null) {
                SlugPrewarmer.PrewarmSlug(info.Slug);
            }

        }

    }

}
