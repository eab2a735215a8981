/*
 * Registers Zenject bindings for the slug selection UI: a single GameObjectInstantiator and
 * SimplePrefabFactory, the camera tools, and lookups that resolve SelectionToggleManager from a
 * parent, ISlugUIElement from the same object and SlugSelectionElement from a parent component.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.CameraTools;
using UnityEngine;
using Zenject;

public class SlugSelectionZenjectInstaller : Installer
{
    public override void InstallBindings()
    {
        Container
            .Bind<GameObjectInstantiator>()
            .ToSingle();
        Container
            .Bind<SimplePrefabFactory>()
            .ToSingle<SimplePrefabFactory>();
        Container.Install<ZenjectCameraToolsInstaller>();

        Container
            .Bind<SelectionToggleManager>()
            .ToPropertyInParent<SelectionToggleManager>();

        Container
            .Bind<ISlugUIElement>()
            .ToPropertyInSameObject<ISlugUIElement>();

        Container
            .Bind<SlugSelectionElement>()
            .ToComponentInParent<SlugSelectionElement>();

        // Single SlugInfoDisplay: one already in the scene is reused; if none is found, the
        // UI/SlugInfoPopup prefab is spawned and its display is searched with inactive children
        // included.
        Container
            .Bind<SlugInfoDisplay>()
            .ToSingleMethod<SlugInfoDisplay>(context =>
            {
                var display = GameObject.FindObjectOfType<SlugInfoDisplay>();
                if (display != null)
                {
                    return display;
                }

                var popup = GameObject.Instantiate(Resources.Load<GameObject>("UI/SlugInfoPopup"));
                popup.InitializeChildren();
                return popup.GetComponentInChildren<SlugInfoDisplay>(true);
            });
    }
}
