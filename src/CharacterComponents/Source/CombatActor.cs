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

        var params1 = Factory.ParentContainer.CreateSubContainer();
        params1.Install<CombatActorZenjectInstaller>();

        Container = Factory.Create(params1);
    }

    public bool TryGetProperty(out SwitchBladeNestedContainer result)
    {
        Initialize();

        result = Container;
        return result != null;
    }
}
