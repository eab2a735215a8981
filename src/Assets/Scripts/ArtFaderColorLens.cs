/*
 * While enabled, contributes a color for one material property name to an ArtFader through a color
 * lens, defaulting to white on _Color. The lens is requested once the component is initialized and
 * enabled, and finished in OnDisable. The fader reads PropertyName and Color each frame, so edits
 * take effect on the next LateUpdate.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Lenses;

public interface IArtFaderColorController
{
    string FadeColorPropertyName { get; }

    Color FadeColor { get; }
}

public class ArtFaderColorLens : SwitchBladeInitializableBehaviour, IArtFaderColorController
{
    public ArtFader Fader;
    public string PropertyName = "_Color";
    public Color Color = Color.white;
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
        Lens = Fader.RequestColorLens(this);
    }

    private void OnDisable()
    {
        // Finish is called once and the reference cleared, so a repeated disable, or one before
        // any lens was requested, does nothing.
        if (Lens != null)
        {
            Lens.Finish();
            Lens = null;
        }
    }

    public string FadeColorPropertyName
    {
        get { return PropertyName; }
    }

    public Color FadeColor
    {
        get { return Color; }
    }
}
