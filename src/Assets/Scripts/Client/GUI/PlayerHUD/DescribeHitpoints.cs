/*
 * Exposes the HP module's remaining hits as a description refreshed every frame. The same module
 * also gives a numeric ratio of remaining to maximum hits.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using Zenject;

public class DescribeHitpoints : SwitchBladeInitializableBehaviour, INumericalDescriptionSource, IPropertySource<IDescriptionSource> {
	[SwitchBladeInject] HPModule Module;
    ValueDescription<decimal> Describer;

    protected override void Initialized () {
		this.InjectFields ();

        var hp = Module.RemainingHits;
        Describer = new ValueDescription<decimal>(hp);
    }

	private void Update () {
        var hp = Module.RemainingHits;
        Describer.Update (hp);
	}

    public bool TryGetProperty (out IDescriptionSource result) {
        Initialize();
        result = Property;
        if(result != null) { return true; } return false;
    }
    /// <summary>
    /// The ratio is computed first and only then cast to float. Initialize runs first so Module is
    /// injected before it is read.
    /// </summary>
    public float NumericalDescription { get{ Initialize(); return (float)(Module.RemainingHits / Module.MaxHits); } }
    public IDescriptionSource Property { get { Initialize(); return Describer; } }
}
