using UnityEngine;
using System.Collections.Generic;

//This component just instantiates a particle effect for every designated target. It also spins towards the target. May want to override so multiple targets can have the same effect.
//Really only needs to be aware of designated targets in front of it, as pretty much every spell does an area around the character.
public class DirectionalEffectInstantiator : MonoBehaviour {
    public TargetDesignator td;
    
    public Transform effectPrefab;
    
    /// <summary>
    /// Holds one effect per collider ever seen. Entries are never removed, so a returning collider
    /// re-enables its old effect.
    /// </summary>
    public Dictionary<Collider,Transform> targetTracker = new Dictionary<Collider, Transform>();
    List<Collider> AffectedTargetsCache = new List<Collider>();

    void Update() {
        AffectedTargetsCache.Clear();
        td.ListValidContacts(AffectedTargetsCache);

        foreach(Collider col in AffectedTargetsCache) {
            if (!targetTracker.ContainsKey(col)) {
                Transform effect = Instantiate(effectPrefab, transform.position, Quaternion.identity);
                effect.parent = transform;
                effect.forward = col.transform.position - effect.position;
                targetTracker.Add(col, effect);
            }
            else {
                targetTracker[col].gameObject.SetActive(true);
                // Re-aimed every frame so the effect keeps pointing from this object towards the
                // target.
                targetTracker[col].forward = col.transform.position - targetTracker[col].position;
            }
        }
        // Any tracked collider missing from this frame's valid contacts has its effect hidden.
        foreach (KeyValuePair<Collider, Transform> pair in targetTracker) {
            if (!AffectedTargetsCache.Contains(pair.Key))
                targetTracker[pair.Key].gameObject.SetActive(false);
        }
    }
}
