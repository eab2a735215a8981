using System.Collections.Generic;
using System.Linq;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Ads;
using DALRARA.SwitchBlade.GoogleAnalytics;
using DALRARA.SwitchBlade.IAP;
using DALRARA.SwitchBlade.Util;
using DALRARA.SwitchBlade.Util.Promise;
using DALRARA.SwitchBlade.Util.ReleaseBuildService;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Game.Tests
{
    [Collection("Engine")]
    public class FrameworkTests
    {
        public class Needs : MonoBehaviour
        {
            [SwitchBladeInject] public IReleaseBuildService Release;
            [SwitchBladeInjectOptional] public SlugThreeDebugService DebugService;
            [Inject] public DiContainer Container;
        }

        public class Reinit : SwitchBladeReinitializableBehaviour
        {
            public int Inits, Reinits, Enables;
            protected override void Initialized() { Inits++; }
            protected override void Reinitialized() { Reinits++; }
            protected override void InitializedThenEnabled() { Enables++; }
        }

        public FrameworkTests()
        {
            TestHost.Boot();
        }

        static GameObject Child(GameObject parent, string name = "child")
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child;
        }

        [Fact]
        public void InjectFieldsFillsSwitchBladeAndZenjectFieldsFromTheGlobalContainer()
        {
            var needs = new GameObject("needs").AddComponent<Needs>();
            needs.InjectFields();
            Assert.True(needs.Release.IsReleaseBuild);
            Assert.Null(needs.DebugService);
            Assert.Same(TestHost.Resolve<DiContainer>(), needs.Container);
            Assert.Same(needs.Release, needs.InjectResolveType<IReleaseBuildService>());
            Assert.Null(needs.InjectResolveType<SlugThreeDebugService>(true));
            Assert.Throws<ZenjectResolveException>(() => needs.InjectResolveType<SlugThreeDebugService>());
            Assert.Null(TestHost.Resolve<IReleaseBuildService>(true, "other"));
            Assert.Throws<ZenjectResolveException>(() => TestHost.Resolve<IReleaseBuildService>(false, "other"));
        }

        [Fact]
        public void SceneRootsNestContainersThatFallBackToTheirParents()
        {
            var outer = new GameObject("outer");
            var outerActor = outer.AddComponent<CombatActor>();
            var rig = outer.AddComponent<PhysicsRig>();
            var inner = Child(outer, "inner");
            var innerActor = inner.AddComponent<CombatActor>();
            var leaf = Child(inner, "leaf").AddComponent<Needs>();

            Assert.Same(rig, leaf.InjectResolveType<PhysicsRig>());
            Assert.Same(TestHost.Resolve<IReleaseBuildService>(), leaf.InjectResolveType<IReleaseBuildService>());
            Assert.Throws<ZenjectResolveException>(() => new GameObject("loose").AddComponent<Needs>().InjectResolveType<PhysicsRig>());
            var factory = innerActor.InjectResolveType<SwitchBladeFactory.ZenjectNestedContainerFactory>();
            Assert.Same(outerActor.InjectResolveType<DiContainer>(), factory.ParentContainer);
            Assert.NotSame(factory.ParentContainer, innerActor.InjectResolveType<DiContainer>());

            var elsewhere = new GameObject("reference");
            elsewhere.AddComponent<NestedContainerReference>().ReferenceObject = inner;
            Assert.Same(innerActor.InjectResolveType<DiContainer>(), Child(elsewhere).AddComponent<Needs>().InjectResolveType<DiContainer>());

            var sub = new GameObject("sub").AddComponent<SwitchBladeSubcontainer>();
            Assert.True(sub.TryGetProperty(out ISwitchBladeService service));
            Assert.NotSame(TestHost.Resolve<DiContainer>(), sub.Subcontainer);
            Assert.Same(sub.Subcontainer, service.GetInstance<DiContainer>(new SwitchBladeContext()));
            Assert.True(service.GetInstance<IReleaseBuildService>(new SwitchBladeContext()).IsReleaseBuild);
        }

        [Fact]
        public void GlobalBindingsFindComponentsAndPropertiesOnTheAskingObject()
        {
            var root = new GameObject("root");
            var responder = root.AddComponent<DestroyGameObjectOnAction>();
            var other = root.AddComponent<OnActionDispatchEvent>();
            var asker = root.AddComponent<Needs>();
            Assert.Equal(new IActionResponder[] { responder, other }, asker.InjectResolveType<List<IActionResponder>>());
            Assert.Empty(Child(root).AddComponent<Needs>().InjectResolveType<List<IActionResponder>>());
            Assert.Null(asker.InjectResolveType<IPlacementIdProvider>(true));
            Assert.Throws<ZenjectResolveException>(() => asker.InjectResolveType<IPlacementIdProvider>());
            Assert.Null(TestHost.Resolve<IDescriptionSource>(true));

            Assert.IsType<ConfirmationPopup.Factory>(TestHost.Resolve<ISwitchBladeObjectFactory<ConfirmationPopupInfo, ConfirmationPopup>>());
            Assert.IsType<SlugThreeSoundtrack.Factory>(TestHost.Resolve<ISwitchBladeObjectFactory<string, Transform, ISoundtrackAudioClipSelector>>());
            Assert.Same(SwitchBladeSingletonBehaviour<GoogleAnalyticsService>.Instance, TestHost.Resolve<GoogleAnalyticsService>());

            var loader = TestHost.Resolve<AsyncLoadManager>();
            var screen = (Component)TestHost.Resolve<ILoadingScreen>();
            SceneManager.LoadScene("Elsewhere");
            EngineLoop.RunFrame();
            Assert.True(loader);
            Assert.True(screen);
            Assert.Same(screen, TestHost.Resolve<ILoadingScreen>());
            Assert.Same(loader, TestHost.Resolve<AsyncLoadManager>());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ExtensionBindingsInAContainer()
        {
            var c = TestHost.Resolve<DiContainer>().CreateSubContainer();
            var service = new ZenjectSwitchBladeService(c);
            c.BindTypeAndAllInterfaceToSingle<SlugThreeAdmobPlacementMapper>();
            Assert.Same(c.Resolve<SlugThreeAdmobPlacementMapper>(), c.Resolve<IAdmobPlacementMapper>());
            var t = TestHost.Resolve<DiContainer>().CreateSubContainer();
            t.BindTypeAndAllInterfaceToTransient<SlugThreeAdmobPlacementMapper>();
            Assert.NotSame(t.Resolve<IAdmobPlacementMapper>(), t.Resolve<IAdmobPlacementMapper>());

            c.Bind<SlugThreeDebugService>().ToSwitchBladeInterstitialFactory();
            Assert.NotSame(c.Resolve<SlugThreeDebugService>(), c.Resolve<SlugThreeDebugService>());

            t.Bind<string>().ToInstance("can").WhenContainerCanResolve<SlugThreeDebugService>();
            t.Bind<string>().ToInstance("cannot").WhenContainerCantResolve<SlugThreeDebugService>();
            Assert.Equal("cannot", t.Resolve<string>());
            t.Bind<SlugThreeDebugService>().ToSingle();
            Assert.Equal("can", t.Resolve<string>());
            var asked = new InjectContext(t, typeof(string));
            Assert.False(ZenjectSwitchBladeExtensions.WhenContainerCanResolve(asked, null, typeof(SlugThreeDebugService), typeof(IFlightPathSource)));
            Assert.True(ZenjectSwitchBladeExtensions.WhenContainerCantResolve(asked, null, typeof(SlugThreeDebugService), typeof(IFlightPathSource)));

            var root = new GameObject("root");
            var fader = root.AddComponent<ArtFader>();
            var asker = Child(root).AddComponent<Needs>();
            c.Bind<ArtFader>().ToComponentInParent();
            c.Bind<PanCamera>().ToGetOrCreateComponentInSameObject();
            c.Bind<FaceCamera>().ToComponentInSameObject();
            c.Bind<NestedContainerReference>().ToPropertyInSameObject();
            c.Bind<SwitchBladeNestedContainer>().ToPropertyInParent();
            c.Bind<CombatActor>().ToPropertyInSameObject();
            var actor = new GameObject("actor").AddComponent<CombatActor>();
            var inActor = Child(actor.gameObject).AddComponent<Needs>();
            Assert.True(actor.TryGetProperty(out SwitchBladeNestedContainer nested));
            Assert.Same(nested, service.GetInstance<SwitchBladeNestedContainer>(new SwitchBladeContext { UnityComponent = inActor }));
            Assert.Same(actor, service.GetInstance<CombatActor>(new SwitchBladeContext { UnityComponent = actor }));
            Assert.Null(service.GetInstance<SwitchBladeNestedContainer>(new SwitchBladeContext { UnityComponent = asker, Optional = true }));
            Assert.Same(fader, service.GetInstance<ArtFader>(new SwitchBladeContext { UnityComponent = asker }));
            var pan = service.GetInstance<PanCamera>(new SwitchBladeContext { UnityComponent = asker });
            Assert.Same(asker.gameObject, pan.gameObject);
            Assert.Same(pan, service.GetInstance<PanCamera>(new SwitchBladeContext { UnityComponent = asker }));
            Assert.Null(service.GetInstance<FaceCamera>(new SwitchBladeContext { UnityComponent = asker, Optional = true }));
            Assert.Throws<ZenjectResolveException>(() => service.GetInstance<FaceCamera>(new SwitchBladeContext { UnityComponent = asker }));
            Assert.Throws<ZenjectResolveException>(() => service.GetInstance<ArtFader>(new SwitchBladeContext()));
            Assert.Throws<ZenjectResolveException>(() => service.GetInstance<NestedContainerReference>(new SwitchBladeContext { UnityComponent = asker }));
        }

        [Fact]
        public void SwitchBladeBinderMakesSingleObjectsUnderTheDefaultParent()
        {
            var root = new GameObject("scene root");
            var c = TestHost.Resolve<DiContainer>().CreateSubContainer();
            c.Bind<Transform>("InstantiateDefaultParent").ToInstance(root.transform);
            c.Bind<SwitchBladeInstantiator>().ToSingle();
            GameObject processed = null;
            c.BindSwitchBlade<GameObject>().ToSingleGameObject("holder", null, g => processed = g);
            c.BindSwitchBlade<PanCamera>().ToSingleComponentOnNewGameObject("pan");
            var global = TestHost.Resolve<DiContainer>().CreateSubContainer();
            global.Bind<SwitchBladeInstantiator>().ToSingle();
            global.BindSwitchBlade<FaceCamera>().ToSingleIndestructibleComponentOnNewGameObject();
            c.BindSwitchBlade<OffsetTowardsCamera>().ToSingleComponentOnSameObject();

            var holder = c.Resolve<GameObject>();
            Assert.Same(holder, processed);
            Assert.Same(root.transform, holder.transform.parent);
            var pan = c.Resolve<PanCamera>();
            Assert.Equal("pan", pan.name);
            Assert.Same(root.transform, pan.transform.parent);
            Assert.Same(pan, c.Resolve<PanCamera>());
            var face = global.Resolve<FaceCamera>();
            var asker = new GameObject("asker").AddComponent<Needs>();
            var offset = new ZenjectSwitchBladeService(c).GetInstance<OffsetTowardsCamera>(new SwitchBladeContext { UnityComponent = asker });
            Assert.Same(asker.gameObject, offset.gameObject);
            Assert.Throws<ZenjectBindException>(() => c.BindSwitchBlade<IAdmobPlacementMapper>().ToSingleComponentOnNewGameObject());

            SceneManager.LoadScene("Elsewhere");
            EngineLoop.RunFrame();
            Assert.True(face);
            Assert.False(pan);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ComponentWrapperResolvesItsExtrasThenTheGlobalContainer()
        {
            var component = new GameObject("contact").AddComponent<Needs>();
            var promise = new Deferred();
            var wrapper = new ZenjectSwitchBladeComponentWrapper(component, new TypeValuePair(typeof(IPromise), promise));
            Assert.Same(component, wrapper.Component);
            Assert.Same(promise, wrapper.Resolve<IPromise>());
            Assert.True(wrapper.Resolve<IReleaseBuildService>().IsReleaseBuild);
            Assert.Null(wrapper.Resolve<SlugThreeDebugService>(true));
            Assert.Throws<ZenjectResolveException>(() => wrapper.Resolve<SlugThreeDebugService>());
        }

        [Fact]
        public void InstantiatorPlacesObjectsUnderTheSceneRoot()
        {
            var camp = new GameObject("Camp").AddComponent<Camp>();
            var instantiator = Child(camp.gameObject).AddComponent<Needs>().InjectResolveType<SwitchBladeInstantiator>();
            Assert.Same(camp.transform, instantiator.Root);
            Assert.Same(camp.transform, instantiator.InstantiateGameObject("made").transform.parent);
            var pan = instantiator.InstantiateComponentOnNewGameObject<PanCamera>("pan");
            Assert.Same(camp.transform, pan.transform.parent);
            Assert.Same(pan.gameObject, instantiator.InstantiateComponent<FaceCamera>(pan.gameObject).gameObject);
            var prefab = new GameObject("prefab");
            prefab.AddComponent<FaceCamera>();
            prefab.SetActive(false);
            var copy = instantiator.InstantiatePrefabForComponent<FaceCamera>(prefab);
            Assert.NotSame(prefab, copy.gameObject);
            Assert.True(copy.gameObject.activeSelf);
            Assert.Same(camp.transform, copy.transform.parent);
            Assert.Throws<ZenjectResolveException>(() => instantiator.InstantiatePrefabForComponent<ArtFader>(prefab));
        }

        [Fact]
        public void InitializableBehavioursInitializeOnceAndReinitialize()
        {
            var root = new GameObject("root");
            var first = root.AddComponent<Reinit>();
            var second = Child(root).AddComponent<Reinit>();
            root.InitializeChildren();
            Assert.Equal(1, first.Inits);
            Assert.Equal(1, second.Inits);
            EngineLoop.RunFrame();
            Assert.Equal(1, first.Inits);
            root.ReinitializeChildren();
            Assert.Equal(1, second.Reinits);
            Assert.Equal(0, first.Enables);
            first.enabled = false;
            first.enabled = true;
            Assert.Equal(1, first.Enables);

            var late = new GameObject("late").AddComponent<Reinit>();
            late.Reinitialize();
            Assert.Equal(1, late.Inits);
            Assert.Equal(0, late.Reinits);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void SingletonBehaviourFindsOrMakesItsInstance()
        {
            var made = SwitchBladeSingletonBehaviour<AsyncLoadManager>.Instance;
            Assert.Equal("(singleton) AsyncLoadManager", made.name);
            Assert.Same(made, SwitchBladeSingletonBehaviour<AsyncLoadManager>.PreexistingInstance);
            Object.DestroyImmediate(made.gameObject);
            var placed = new GameObject("placed").AddComponent<OfflinePurchaseService>();
            Assert.Same(placed, OfflinePurchaseService.Instance);
            SceneManager.LoadScene("Elsewhere");
            EngineLoop.RunFrame();
            Assert.True(placed);
            Assert.Same(placed, OfflinePurchaseService.Instance);
            Assert.Empty(EngineLoop.Exceptions);
        }
        [Fact]
        public void QuickLineBuildsAQuadStripFromItsSampler()
        {
            var go = new GameObject("line");
            var filter = go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            var collider = go.AddComponent<MeshCollider>();
            var line = go.AddComponent<QuickLine>();
            line.NumQuads = 2;
            var points = new ArrayQuickLineSampler();
            points.SetPoint(0, Vector3.zero, 2f);
            points.SetPoint(1, new Vector3(4f, 0f, 0f), 2f);
            var tapered = new QuickLineWidthFilter(points) { StartWidth = 1f, EndWidth = 0f };

            Assert.True(line.Refresh(tapered));
            var mesh = filter.sharedMesh;
            var corners = new[] { new Vector3(0, -1, 0), new Vector3(0, 1, 0), new Vector3(2, -0.5f, 0), new Vector3(2, 0.5f, 0), new Vector3(4, 0, 0), new Vector3(4, 0, 0) };
            Assert.True(corners.Zip(mesh.vertices, (a, b) => a == b).All(x => x) && mesh.vertices.Length == 6);
            Assert.Equal(new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(0.5f, 0), new Vector2(0.5f, 1), new Vector2(1, 0), new Vector2(1, 1) }, mesh.uv);
            Assert.Equal(new[] { 2, 0, 3, 0, 1, 3, 4, 2, 5, 2, 3, 5 }, mesh.triangles);
            Assert.Same(mesh, collider.sharedMesh);

            line.UV = QuickLine.MeshUV.Absolute;
            line.UVParameter = 2f;
            line.Refresh(points);
            Assert.Equal(new Vector2(2f, 1f), mesh.uv[5]);
            line.NumQuads = 0;
            line.Refresh(points);
            Assert.Empty(mesh.vertices);
        }

        [Fact]
        public void ArrayQuickLineSamplerInterpolatesByArcLength()
        {
            var points = new ArrayQuickLineSampler();
            Assert.Equal(1f, points.InterpolateInWorldSpace(0.5f).Width);
            points.SetPoint(0, Vector3.zero, 1f);
            points.SetPoint(1, new Vector3(1f, 0f, 0f), 1f);
            points.SetPoint(2, new Vector3(4f, 0f, 0f), 4f);
            var middle = points.InterpolateInWorldSpace(0.5f);
            Assert.Equal(new Vector3(2f, 0f, 0f), middle.Position);
            Assert.Equal(2f, middle.Width, 4);
            Assert.Equal(new Vector3(1f, 0f, 0f), points.InterpolateInWorldSpace(0.25f).Position);
            Assert.Equal(Vector3.zero, points.InterpolateInWorldSpace(-0.01f).Position);
            Assert.Equal(new Vector3(4f, 0f, 0f), points.InterpolateInWorldSpace(1.5f).Position);
            points.Clear();
            points.SetPoint(1, new Vector3(0f, 3f, 0f));
            Assert.Equal(new Vector3(0f, 1.5f, 0f), points.InterpolateInWorldSpace(0.5f).Position);
        }

        [Fact]
        public void ArtFaderMultipliesActiveLensesAndRestoresWhenTheyFinish()
        {
            var fader = new GameObject("art").AddComponent<ArtFader>();
            var renderer = new GameObject("sprite").AddComponent<MeshRenderer>();
            renderer.material.SetColor("_Tint", Color.white);
            renderer.material.SetFloat("_Fade", 1f);
            EngineLoop.RunFrame();
            fader.AddRenderer(renderer);
            var lenses = new GameObject("lenses");
            foreach (var opacity in new[] { 0.5f, 0.4f })
            {
                var lens = lenses.AddComponent<ArtFaderOpacityLens>();
                lens.Fader = fader;
                lens.FaderOpacity = opacity;
            }
            foreach (var color in new[] { new Color(1f, 0.5f, 1f, 1f), new Color(0.5f, 1f, 1f, 1f) })
            {
                var lens = lenses.AddComponent<ArtFaderColorLens>();
                lens.Fader = fader;
                lens.PropertyName = "_Tint";
                lens.Color = color;
            }
            var number = lenses.AddComponent<ArtFaderNumberLens>();
            number.Fader = fader;
            number.PropertyName = "_Fade";
            number.Number = 0.3f;
            EngineLoop.RunFrame();
            Assert.Equal(0.2f, renderer.material.GetColor("_Color").a, 4);
            Assert.Equal(new Color(0.5f, 0.5f, 1f, 1f), renderer.material.GetColor("_Tint"));
            Assert.Equal(0.3f, renderer.material.GetFloat("_Fade"), 4);

            lenses.SetActive(false);
            EngineLoop.RunFrame();
            Assert.Equal(Color.white, renderer.material.GetColor("_Color"));
            Assert.Equal(Color.white, renderer.material.GetColor("_Tint"));
            Assert.Equal(1f, renderer.material.GetFloat("_Fade"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        static Camera MainCamera(Vector3 position, bool orthographic = false)
        {
            var camera = new GameObject("camera").AddComponent<Camera>();
            camera.tag = "MainCamera";
            camera.orthographic = orthographic;
            camera.transform.position = position;
            return camera;
        }

        [Fact]
        public void CameraHelpersPlaceObjectsRelativeToTheMainCamera()
        {
            var camera = MainCamera(new Vector3(0f, 0f, -10f));
            var parent = new GameObject("parent");
            var offset = Child(parent, "offset").AddComponent<OffsetTowardsCamera>();
            offset.OffsetDistance = 1f;
            var once = Child(parent, "once").AddComponent<OffsetTowardsCameraOnce>();
            once.OffsetDistance = 2f;
            var face = new GameObject("face").AddComponent<FaceCamera>();
            face.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            var snap = new GameObject("canvas").AddComponent<SnapCanvasToWorldZero>();
            snap.transform.position = new Vector3(5f, 5f, 5f);
            var pan = new GameObject("rig").AddComponent<PanCamera>();
            pan.moveAmount = new Vector3(3f, 0f, 0f);
            var hidden = new GameObject("hidden").AddComponent<MeshRenderer>();
            hidden.enabled = false;
            var culler = hidden.gameObject.AddComponent<DisableWhenOffCamera>();
            culler.EnabledWhenVisible.Add(face);

            EngineLoop.RunFrame();
            Assert.Equal(new Vector3(0f, 0f, -1f), offset.transform.localPosition);
            Assert.Equal(new Vector3(0f, 0f, -2f), once.transform.localPosition);
            Assert.Equal(Vector3.zero, snap.transform.position);
            Assert.False(culler.enabled);
            Assert.False(face.enabled);
            face.enabled = true;
            pan.MoveCamera(-1);
            EngineLoop.RunFrames(70);
            Assert.Equal(-3f, pan.transform.position.x, 1);
            Assert.True(Quaternion.Angle(Quaternion.identity, face.transform.rotation) < 0.01f);

            // Under an orthographic camera the offset points back along its view, in world space, whatever the parent's turn.
            camera.orthographic = true;
            parent.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            once = Child(parent, "once ortho").AddComponent<OffsetTowardsCameraOnce>();
            once.OffsetDistance = 2f;
            EngineLoop.RunFrame();
            Assert.True(Vector3.Distance(new Vector3(0f, 0f, -1f), offset.transform.position) < 0.001f, offset.transform.position.ToString());
            Assert.True(Vector3.Distance(new Vector3(0f, 0f, -2f), once.transform.position) < 0.001f, once.transform.position.ToString());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void LayerSettersSetSortingOnRenderersButSkipSprites()
        {
            var info = new SortingLayerInfo { LayerName = "Foreground" };
            var root = new GameObject("root");
            var setter = root.AddComponent<SetRendererLayer>();
            typeof(SetRendererLayer).GetField("Info", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(setter, info);
            typeof(SetRendererLayer).GetField("SortingOrder", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(setter, 4);
            setter.Recursive = true;
            var mesh = Child(root).AddComponent<MeshRenderer>();
            var sprite = Child(root, "sprite").AddComponent<SpriteRenderer>();
            var particles = Child(root, "particles");
            particles.AddComponent<ParticleSystem>();
            var particleRenderer = particles.AddComponent<MeshRenderer>();
            EngineLoop.RunFrame();
            Assert.False(setter.enabled);
            Assert.Equal("Foreground", mesh.sortingLayerName);
            Assert.Equal(4, mesh.sortingOrder);
            Assert.Equal("Default", sprite.sortingLayerName);

            var particleSetter = root.AddComponent<SetParticleRendererLayer>();
            typeof(SetParticleRendererLayer).GetField("Info", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(particleSetter, new SortingLayerInfo { LayerName = "Effects" });
            particleSetter.Refresh();
            Assert.Equal("Foreground", particleRenderer.sortingLayerName);
            particleSetter.Recursive = true;
            particleSetter.Refresh();
            Assert.Equal("Effects", particleRenderer.sortingLayerName);
            Assert.Equal(0, particleRenderer.sortingOrder);
        }

        [Fact]
        public void SmallHelpers()
        {
            Assert.Equal("Camp", new DALRARA.SwitchBlade.Util.SceneInfo.SceneInfo("Assets/Scenes/Camp.unity").RuntimePath);
            Assert.Null(new DALRARA.SwitchBlade.Util.SceneInfo.SceneInfo().RuntimePath);
            Assert.True(new System.Exception().ShouldAlertUserAboutException());
            Assert.False(new ServiceException("offline").ShouldAlertUserAboutException());
            Assert.True(new ServiceException(true).ShouldAlertUserAboutException());
            var numbers = System.Linq.Enumerable.Range(0, 20).ToList();
            var shuffled = numbers.Shuffle().ToList();
            Assert.Equal(numbers, System.Linq.Enumerable.OrderBy(shuffled, x => x));
            Assert.NotEqual(numbers, shuffled);
            Assert.Throws<System.ArgumentNullException>(() => LinqExtensions.Shuffle<int>(null));
            var water = new GameObject("water") { layer = 4 };
            Assert.True(new LayerMask { value = 1 << 4 }.Includes(water));
            Assert.False(new LayerMask { value = 1 }.Includes(water));
            var rect = new GameObject("panel").AddComponent<RectTransform>();
            rect.FillParentContainer();
            Assert.Equal(Vector2.one, rect.anchorMax);
            Assert.Equal(Vector2.zero, rect.offsetMin);

            var doomed = new GameObject("explosion");
            var animator = doomed.AddComponent<Animator>();
            ScriptableObject.CreateInstance<DestroyGameObjectStateBehaviour>().OnStateEnter(animator, default(AnimatorStateInfo), 0);
            var tracker = new GameObject("fps").AddComponent<PerformanceTracker>();
            EngineLoop.RunFrame(1f / 30f);
            Assert.False(doomed);
            Assert.Equal(60f, tracker.AverageFPS);
            EngineLoop.RunFrames(20, 1f / 30f);
            Assert.Equal(30f, tracker.AverageFPS, 1);
        }
    }
}
