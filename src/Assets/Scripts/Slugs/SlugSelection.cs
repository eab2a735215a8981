/*
 * Creates a nested dependency container for the slug selection screen during initialization and
 * hands it out through TryGetProperty. The sub-container makes this transform the default parent
 * for instantiated objects, binds one instantiator and one scene history appender, and installs
 * SlugSelectionZenjectInstaller.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.ReleaseBuildService;

public class SlugSelection : SwitchBladeInitializableBehaviour, IPropertySource<SwitchBladeNestedContainer>
{

    [SwitchBladeInject] SwitchBladeFactory.ZenjectNestedContainerFactory Factory;
    [SwitchBladeInject] IReleaseBuildService ReleaseBuildService;

    SwitchBladeNestedContainer Container;

    protected override void Initialized()
    {
        this.InjectFields();

        var containerContainer = Factory.ParentContainer.CreateSubContainer();
        containerContainer.Bind<Transform>("InstantiateDefaultParent").ToInstance(transform);
        containerContainer.Bind<SwitchBladeInstantiator>().ToSingle();
        containerContainer.Bind<ISceneHistoryAppender>().ToSingle<ActiveSceneHistoryAppender>();
        containerContainer.Install<SlugSelectionZenjectInstaller>();

        Container = Factory.Create(containerContainer);
    }

    public bool TryGetProperty(out SwitchBladeNestedContainer result)
    {
        // Initialize runs first, so a request made before setup still builds the container; false
        // means no container exists.
        Initialize();
        result = Container;

        if (result != null)
            return true;

        return false;
    }
}
