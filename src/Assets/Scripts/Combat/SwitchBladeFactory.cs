/*
 * Sets up dependency injection on Zenject. CreateInstance builds a root container and returns a
 * service wrapper that gives each component the service of the nearest nested container above its
 * object, falling back to the root service. A nested container takes as its parent the nearest
 * nested container above its host's parent, or the root if there is none.
 */
using DALRARA.SwitchBlade;
using Zenject;
using UnityEngine;
using Zenject.Internal;

public static class SwitchBladeFactory
{
    /// <summary>
    /// Static and replaced on every CreateInstance call, so fallback lookups from any wrapper use
    /// the container from the latest call.
    /// </summary>
    private static ZenjectSwitchBladeService Service;

    public static ISwitchBladeService CreateInstance()
    {
        var container = new DiContainer();
        container.Install<GlobalZenjectEditorInstaller>();
        // The editor installer always runs; the global installer runs only while the application
        // is playing.
        if (Application.isPlaying)
        {
            container.Install<GlobalZenjectInstaller>();
        }
        // A factory is built for each requesting component; a request without a component instance
        // gets null.
        container.Bind<ZenjectNestedContainerFactory>().ToMethod(context =>
            {
                var c = context.ObjectInstance as Component;
                if (c != null)
                {
                    return new ZenjectNestedContainerFactory(container, c);
                }
                else
                {
                    return null;
                }
            });
        Service = new ZenjectSwitchBladeService(container);
        return new SwitchBladeServiceWrapper(ServiceForComponent);
    }

    private static ISwitchBladeService ServiceForComponent(Component mono)
    {
        if (mono != null)
        {
            SwitchBladeNestedContainer nestedContainer;
            mono.gameObject.TryGetPropertyInParent(out nestedContainer);
            if (nestedContainer != null)
            {
                return nestedContainer.Service;
            }
        }
        return Service;
    }

    public class ZenjectNestedContainerFactory : ISwitchBladeObjectFactory<DiContainer, SwitchBladeNestedContainer>, IFactory<DiContainer, SwitchBladeNestedContainer>
    {
        public ZenjectNestedContainerFactory(DiContainer root, Component host)
        {
            DiContainer parentContainer = null;
            SwitchBladeNestedContainer parentNested;
            // Starting from the host's parent means the host object itself is not searched for a
            // parent container.
            if (host.transform.parent != null && 
                host.transform.parent.gameObject.TryGetPropertyInParent(out parentNested) && parentNested != null)
            {
                parentContainer = parentNested.Container;
            }
            if (parentContainer == null)
            {
                parentContainer = root;
            }
            ParentContainer = parentContainer;
        }

        public DiContainer ParentContainer { get; private set; }

        public SwitchBladeNestedContainer Create(DiContainer c)
        {
            return new SwitchBladeNestedContainer(c);
        }
    }
}

public class SwitchBladeNestedContainer
{
    internal DiContainer Container;

    internal SwitchBladeNestedContainer(DiContainer container)
    {
        Container = container;
        // Each nested container gets its own service, which ServiceForComponent hands to
        // components beneath it.
        Service = new ZenjectSwitchBladeService(container);
    }

    public ISwitchBladeService Service { get; private set; }
}
