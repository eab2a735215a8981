/*
 * Builds a per-actor nested container. On initialization it injects the factory and creates a
 * child of the factory's parent container. It then installs the actor bindings into that child and
 * wraps it. TryGetProperty calls Initialize first, so the container exists before it is handed
 * out.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using Zenject;

public class CombatActor : SwitchBladeInitializableBehaviour, IPropertySource<SwitchBladeNestedContainer>
{
    [SwitchBladeInject] private SwitchBladeFactory.ZenjectNestedContainerFactory Factory;
    private SwitchBladeNestedContainer Container;

    protected override void Initialized()
    {
        this.InjectFields();

        var subContainer = Factory.ParentContainer.CreateSubContainer();
        subContainer.Install<CombatActorZenjectInstaller>();

        Container = Factory.Create(subContainer);
    }

    public bool TryGetProperty(out SwitchBladeNestedContainer result)
    {
        Initialize();

        result = Container;
        return result != null;
    }
}
