/*
 * Positions and sizes this RectTransform to frame all current combat targets, only ever growing:
 * each frame the listed targets' collider bounds are merged with the bounds framed so far.
 * Enabling clears the stored bounds and applies InitialPadding once. Width comes from the x extent
 * and height from the z extent, never below the rect's size at initialization.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class FrameActiveCombatants : SwitchBladeInitializableBehaviour {
    private RectTransform Rect;
    [SwitchBladeInject]
    CombatState State;
    private Bounds? Bounds;
    private Vector2 MinSize;
    public float InitialPadding = 5.0f;
    protected override void Initialized() {
        State = this.InjectResolveType<CombatState>();
        Rect = GetComponent<RectTransform>();
        MinSize = Rect.sizeDelta;
        if (isActiveAndEnabled) {
            InitializedThenEnabled();
        }
    }
    protected override void InitializedThenEnabled() {
        Bounds = null;
        ExpandBounds(InitialPadding);
    }

    void Update() {
        // For now no contraction occurs, will need back-propogated paths to determine which DeathPromise's have returned first
        ExpandBounds();
    }

    private void ExpandBounds(float padding = 0.0f){
        // The list is borrowed from a pool and is released at the end, including when no targets
        // are listed.
        var active = SwitchBladeListPool<IShotTarget>.Claim();

        State.ListTargets(active);

        // With no targets, the stored bounds and the rect are left as they were.
        if(active.Count > 0) {
            var bounds = active[0].TargetCollider.bounds;
            for(int i=1; i < active.Count; i++) {
                bounds.Encapsulate(active[i].TargetCollider.bounds);
            }

            // Merging in the previous bounds is what keeps the frame from shrinking.
            if(Bounds != null) {
                bounds.Encapsulate(Bounds.Value);
            }

            bounds.Expand(padding);
            Bounds = bounds;
            
            Rect.position = bounds.center;
            // Example: extents (3, 1, 2) give a size of (6, 4), raised on each axis to MinSize
            // where that is larger.
            Rect.sizeDelta = Vector2.Max(MinSize, new Vector2(bounds.extents.x * 2.0f, bounds.extents.z * 2.0f));
        }

        SwitchBladeListPool<IShotTarget>.Release(active);
    }
}
