/*
 * Lazily looks up the nearest nested dependency container above a chosen object, or above this
 * object's parent when none is set, and offers it as a property source.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

public class NestedContainerReference : SwitchBladeInitializableBehaviour, IPropertySource<SwitchBladeNestedContainer>
{
    public GameObject ReferenceObject;

    private SwitchBladeNestedContainer Container;

    protected override void Initialized()
    {
        if (ReferenceObject != null)
        {
            ReferenceObject.TryGetPropertyInParent(out Container);
        }
        else
        {
            // Starting at the parent means this object's own components are not searched.
            transform.parent.gameObject.TryGetPropertyInParent(out Container);
        }
    }

    public bool TryGetProperty(out SwitchBladeNestedContainer result)
    {
        // Initialize is called so the lookup in Initialized has run before Container is read.
        Initialize();
        result = Container;
        return Container != null;
    }

}
