/*
 * Parents this object to the first physics rig the injected contact sensor reports and zeroes its
 * local position; a later contact from a different rig gameplay-destroys it when
 * destroyOnPlayerContact is set. Fields are injected before the handler is subscribed, and the
 * handler is removed in OnGameplayDestroy.
 */
using System;
using DALRARA.SwitchBlade;
using UnityEngine;

public class AttachToCharacter : SwitchBladeInitializableBehaviour {
    [SwitchBladeInject]
    PhysicsRigContactSensor Listener;

    public PhysicsRig AttachedRig;
    public bool attachAndExpand, destroyOnPlayerContact;
    public float radiusToExpand = 3.5f;

    protected override void Initialized() {
        this.InjectFields();
        Listener.OnPlayerEnteredZone += Listener_OnPlayerEnteredZone;
    }

    void OnGameplayDestroy() {
        Listener.OnPlayerEnteredZone -= Listener_OnPlayerEnteredZone;
    }

    void Listener_OnPlayerEnteredZone(DALRARA.SwitchBlade.Util.PhysicsZoneHandlerEventInfo<PhysicsRig> info) {
        if (AttachedRig == null) {
            AttachedRig = info.Object;
            transform.parent = AttachedRig.transform;
            if (transform.localPosition != Vector3.zero) {
                transform.localPosition = Vector3.zero;
            }
        }
        else if (destroyOnPlayerContact && AttachedRig != info.Object) {
            gameObject.GameplayDestroy();
        }
    }

    void FixedUpdate() {
        if (AttachedRig != null && attachAndExpand) {
            // Reapplied every fixed step while attached, so the default radiusToExpand of 3.5
            // gives a local scale of (3.5, 3.5, 3.5) relative to the rig.
            transform.localScale = new Vector3(1, 1, 1) * radiusToExpand;
        }
    }
}
