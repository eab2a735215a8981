/*
 * Builds a nested dependency container for the camp and exposes it as a property source.
 * Initialization makes a Zenject subcontainer of the factory's parent container, binds this
 * transform as the default instantiation parent, an instantiator, the campfire history appender,
 * the scene's NavigationBar and the slug selection installer, then wraps it with the factory.
 * Outside release builds it also spawns a debug canvas.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.ReleaseBuildService;
using UnityEngine;
using Zenject;

public class Camp : SwitchBladeInitializableBehaviour, IPropertySource<SwitchBladeNestedContainer> {
    [SwitchBladeInject]
    SwitchBladeFactory.ZenjectNestedContainerFactory Factory;
    [SwitchBladeInject]
    IReleaseBuildService ReleaseBuildService;
    private SwitchBladeNestedContainer Container;

    protected override void Initialized() {
        this.InjectFields();

        var subcontainer = Factory.ParentContainer.CreateSubContainer();
        subcontainer.Bind<Transform>("InstantiateDefaultParent").ToInstance(transform);
        subcontainer.Bind<SwitchBladeInstantiator>().ToSingle();
        subcontainer.Bind<ISceneHistoryAppender>().ToSingle<CampfireHistoryAppenderAndTransition>();
        // The NavigationBar is found by searching the loaded scene, not injected.
        subcontainer.Bind<NavigationBar>().ToSingleMethod((cont) => FindObjectOfType<NavigationBar>());
        subcontainer.Install<SlugSelectionZenjectInstaller>();
        Container = Factory.Create(subcontainer);

        if (!ReleaseBuildService.IsReleaseBuild) {
            // The debug canvas is made through the subcontainer's prefab factory, then its
            // children are initialized.
            var debugCanvas = subcontainer.Resolve<SimplePrefabFactory>().InstantiateGameObject(Resources.Load<GameObject>("ProgrammerPrefabs/CampDebugCanvas"), default(Vector3), default(Quaternion));
            debugCanvas.InitializeChildren();
        }
    }

    public bool TryGetProperty(out SwitchBladeNestedContainer result) {
        Initialize();

        // Returns false only while Container is still null.
        result = Container;
        return result != null;
    }
}
