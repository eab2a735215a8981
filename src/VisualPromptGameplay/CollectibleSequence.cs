using System.Collections.Generic;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Promise;
using UnityEngine;

// The collectibles under this object, to be picked up in order: only the next one is shown.
// When the last is collected, the promises handed out resolve with the actor who collected it.
public class CollectibleSequence : SwitchBladeInitializableBehaviour {
    [SwitchBladeInject]
    List<Collectible> Collectibles;

    List<Deferred<CombatActor>> Pending = new List<Deferred<CombatActor>>();
    CombatActor CompletedBy;

    protected override void Initialized() {
        this.InjectFields();
        foreach (var collectible in Collectibles)
            collectible.OnCollected += HandleCollected;
        ShowNext();
    }

    public IPromise<CombatActor> CreateSequenceCollectedPromise() {
        Initialize();
        var promise = new Deferred<CombatActor>();
        if (CompletedBy != null)
            promise.Resolve(CompletedBy);
        else
            Pending.Add(promise);
        return promise;
    }

    void HandleCollected(Collectible collectible, CombatActor actor) {
        if (ShowNext())
            return;
        CompletedBy = actor;
        foreach (var promise in Pending)
            promise.Resolve(actor);
        Pending.Clear();
    }

    // Shows the first collectible not yet collected and hides the rest; false when all are collected.
    bool ShowNext() {
        bool shown = false;
        foreach (var collectible in Collectibles) {
            collectible.gameObject.SetActive(!collectible.IsCollected && !shown);
            if (!collectible.IsCollected)
                shown = true;
        }
        return shown;
    }
}
