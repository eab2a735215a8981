/*
 * While enabled, contributes a float for one material property to an ArtFader through a number
 * lens; several lenses on the same property are multiplied. Number defaults to 1, and PropertyName
 * has no default. The lens lifecycle matches the color lens.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Lenses;

public interface IArtFaderNumberController
{
    string FadeNumberPropertyName { get; }

    float FadeNumber { get; }
}

public class ArtFaderNumberLens : SwitchBladeInitializableBehaviour, IArtFaderNumberController
{
    public ArtFader Fader;
    public string PropertyName;
    public float Number = 1;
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
        // The fader reads PropertyName and Number through this object every frame, so changes
        // apply without a new lens.
        Lens = Fader.RequestNumberLens(this);
    }

    private void OnDisable()
    {
        if (Lens != null)
        {
            Lens.Finish();
            Lens = null;
        }
    }

    public string FadeNumberPropertyName
    {
        get { return PropertyName; }
    }

    public float FadeNumber
    {
        get { return Number; }
    }
}
