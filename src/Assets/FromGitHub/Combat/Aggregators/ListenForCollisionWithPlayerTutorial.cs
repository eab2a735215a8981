/*
 * Forwards each new valid PhysicsRig contact, paired with its IPromise, to every injected
 * responder while subscribed to OnNewContact. Initialization subscribes right away only when the
 * object is active, and OnDisable unsubscribes. Separately, each LateUpdate passes the public
 * physicObjs list to ListValidContacts, so the serialized list is handed over once per frame.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using System.Collections.Generic;
using Zenject;
using DALRARA.SwitchBlade.Util.Promise;

public class ListenForCollisionWithPlayerTutorial : SwitchBladeInitializableBehaviour
{
    [SwitchBladeInject]
    List<IActionResponder> Responders;
    [SwitchBladeInject]
    IValidContactList<PhysicsRig> ValidContacts;
    public List<PhysicsRig> physicObjs = new List<PhysicsRig>();

    protected override void Initialized()
    {
        this.InjectFields();
        // Runs the subscription step directly only when the object is active and enabled at the
        // moment of initialization.
        if (isActiveAndEnabled)
        {
            InitializedThenEnabled();
        }
    }

    protected override void InitializedThenEnabled()
    {
        ValidContacts.OnNewContact += ValidContacts_OnNewContact;
    }

    void OnDisable()
    {
        if (ValidContacts != null)
        {
            ValidContacts.OnNewContact -= ValidContacts_OnNewContact;
        }
    }

    void ValidContacts_OnNewContact(PhysicsRig arg1, IPromise arg2)
    {
        // The promise is keyed by typeof(IPromise) inside the wrapper, next to the rig component.
        ZenjectSwitchBladeComponentWrapper data = new ZenjectSwitchBladeComponentWrapper(arg1, new TypeValuePair(typeof(IPromise), arg2));

        foreach (IActionResponder r in Responders)
        {
            r.DispatchEvent(data);
        }
    }

    void LateUpdate()
    {
        ValidContacts.ListValidContacts(physicObjs);
    }
}
