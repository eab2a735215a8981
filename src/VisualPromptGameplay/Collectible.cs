using System;
using UnityEngine;

// A pickup that the first combat actor to touch it collects.
public class Collectible : MonoBehaviour {
    public bool IsCollected { get; private set; }

    public event Action<Collectible, CombatActor> OnCollected;

    void OnTriggerEnter(Collider other) {
        if (IsCollected)
            return;
        var actor = other.GetComponentInParent<CombatActor>();
        if (actor == null)
            return;
        IsCollected = true;
        if (OnCollected != null)
            OnCollected(this, actor);
    }
}
