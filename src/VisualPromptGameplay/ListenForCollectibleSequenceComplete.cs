/*
 * When the injected collectible sequence's promise completes, dispatches every injected responder
 * with a wrapper around the completing actor, so each resolves its components from it.
 */
using UnityEngine;
using System.Collections.Generic;
using DALRARA.SwitchBlade;

public class ListenForCollectibleSequenceComplete : MonoBehaviour {
    [SwitchBladeInject]
    List<IActionResponder> Responses;
    [SwitchBladeInject]
    CollectibleSequence Sequence;

    void Start() {
        this.InjectFields();
        Sequence.CreateSequenceCollectedPromise().Done(DoResponse);
    }

    void DoResponse(CombatActor c) {
        foreach(var res in Responses) {
            res.DispatchEvent(new ZenjectSwitchBladeComponentWrapper(c));
        }
    }
}
