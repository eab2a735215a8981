/*
 * Moves an object onto the ground below its starting point every LateUpdate, and fades and shrinks
 * it as the drop below that start grows. The start is recorded once in Initialized as a local
 * position, scale and sprite color. Each frame that local start is carried into world space
 * through the parent, a ground probe runs from a point raised by RaycastOffset, and the object is
 * placed at the hit plus Offset. The resulting opacity is also what an ArtFader reads through the
 * lens this component requests when enabled and finishes on destroy.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Lenses;
using UnityEngine;

public partial class AlignToGround : SwitchBladeInitializableBehaviour, IArtFaderController
{
    public SpriteRenderer Sprite;
    public ArtFader ArtFader;

    public float AttenuationStartDistance = 0.0f;
    public bool AttenuateWithDistance = true;
    public float AttenuationEndDistance = 25.0f;

    /// <summary>
    /// Mask and Radius are passed straight to the ground probe.
    /// </summary>
    public LayerMask Mask;
    public float Radius = 0.5f;
    public float RaycastOffset = 0.0f;
    public float Offset = 0.1f;

    private ILens FaderLens;
    private Vector3 InitialLocalPosition;
    private Vector3 InitialLocalScale;
    private Color InitialColor;

    protected override void Initialized()
    {
        InitialLocalPosition = transform.localPosition;
        InitialLocalScale = transform.localScale;
        if (Sprite != null)
        {
            InitialColor = Sprite.color;
        }
        InitializedThenEnabled();
    }

    protected override void InitializedThenEnabled()
    {
        if (ArtFader != null)
        {
            // Finishing the previous lens first means repeated enables leave this component
            // holding at most one lens.
            if (FaderLens != null) FaderLens.Finish();
            FaderLens = ArtFader.RequestLens(this);
        }
    }

    private void OnDestroy()
    {
        if (FaderLens != null)
        {
            FaderLens.Finish();
            FaderLens = null;
        }
    }

    /// <summary>
    /// LateUpdate runs after every Update, so parent movement from this frame is already applied.
    /// </summary>
    private void LateUpdate()
    {
        UpdateAlignment();
    }

    private void UpdateAlignment()
    {
        float opacity;
        UpdateAlignment(out opacity);
    }

    private void UpdateAlignment(out float opacity)
    {
        // The stored start is local, so it is converted through the parent each frame and follows
        // parent movement; the object must have a parent.
        var localToWorld = transform.parent.localToWorldMatrix;
        var initialPosition = localToWorld.MultiplyPoint3x4(InitialLocalPosition);

        Vector3 groundHit;
        var upPosition = initialPosition + new Vector3(0, RaycastOffset, 0);
        if (SeekGround(upPosition, Radius, Mask, out groundHit))
        {
            transform.localPosition = transform.parent.worldToLocalMatrix.MultiplyPoint3x4(groundHit + new Vector3(0, Offset, 0));

            // Clamped at zero so ground above the start counts as no drop. With start 0, end 25
            // and a drop of 10, lerp is 0.4: alpha falls to 60% of the initial alpha, scale to 0.6
            // and opacity to 0.6.
            var delta = Mathf.Max(0f, initialPosition.y - groundHit.y);
            if (AttenuateWithDistance)
            {
                float lerp = Mathf.Clamp01(Mathf.InverseLerp(AttenuationStartDistance, AttenuationEndDistance, delta));
                if (Sprite != null)
                {
                    Sprite.color = Color.Lerp(InitialColor, new Color(InitialColor.r, InitialColor.g, InitialColor.b, 0.0f), lerp);
                }

                transform.localScale = InitialLocalScale * (1.0f - lerp);
                opacity = 1.0f - lerp;
            }
            else
            {
                opacity = 1.0f;
            }
        }
        else
        {
            // With no ground found, opacity is 0 when attenuating and the position resets, while
            // scale and color keep their last values.
            opacity = AttenuateWithDistance ? 0.0f : 1.0f;
            transform.localPosition = InitialLocalPosition;
        }
    }

    /// <summary>
    /// Reading Opacity re-runs the alignment, so it also moves the object.
    /// </summary>
    public float Opacity
    {
        get
        {
            float opacity;
            UpdateAlignment(out opacity);
            return opacity;
        }
    }
}
