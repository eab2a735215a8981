/*
 * While enabled, contributes an opacity factor to an ArtFader, which multiplies all such factors
 * and applies the result to the alpha of each renderer's _Color. The lens is requested once the
 * component is initialized and enabled, and finished on disable.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Lenses;

public interface IArtFaderController
{
    float Opacity { get; }
}

public class ArtFaderOpacityLens : SwitchBladeInitializableBehaviour, IArtFaderController
{
    public ArtFader Fader;
    public float FaderOpacity = 1f;
    private ILens Lens;

    protected override void Initialized()
    {
        this.InjectFields();

        if (enabled)
        {
            InitializedThenEnabled();
        }
    }

    protected override void InitializedThenEnabled()
    {
        Lens = Fader.RequestLens(this);
    }

    private void OnDisable()
    {
        if (Lens != null)
        {
            Lens.Finish();
            Lens = null;
        }
    }

    public float Opacity
    {
        // Read every frame, so animating FaderOpacity fades the art without requesting a new lens.
        get { return FaderOpacity; }
    }
}
