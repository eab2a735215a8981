/*
 * Forwards changes in a SlugSelectionElement's equipped state to every injected IActionResponder.
 * OnEnabled and OnDisabled choose whether a true or a false value is forwarded. The listener is
 * added while the component is enabled and removed when it is disabled.
 */
using System.Collections.Generic;
using DALRARA.SwitchBlade;
using UnityEngine;

public class ListenForSlugSelectionElementChangedActiveness : SwitchBladeInitializableBehaviour
{
    [SwitchBladeInject]
    private List<IActionResponder> Responders;

    [SwitchBladeInject]
    private SlugSelectionElement Element;

    public bool OnEnabled = true;
    public bool OnDisabled = true;

    protected override void Initialized()
    {
        this.InjectFields();

        // If the component is already active when initialized, subscribe now rather than waiting.
        if (isActiveAndEnabled)
        {
            InitializedThenEnabled();
        }
    }

    protected override void InitializedThenEnabled()
    {
        base.InitializedThenEnabled();
        Element.OnEquippedChanged.AddListener(OnValueChanged);
    }

    void OnDisable()
    {
        Element.OnEquippedChanged.RemoveListener(OnValueChanged);
    }

    private void OnValueChanged(bool value)
    {
        // && binds before ||, so a true value is forwarded when OnEnabled is set, and a false
        // value when OnDisabled is set.
        if (value && OnEnabled || !value && OnDisabled)
        {
            foreach (var responder in Responders)
            {
                responder.DispatchEvent(null);
            }
        }
    }
}
