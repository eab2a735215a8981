/*
 * Publishes the tracked character's remaining shots as a description. It is seeded on
 * initialization and updated with the current count every frame.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using UnityEngine.UI;
using Zenject;

public class DescribeShots : SwitchBladeInitializableBehaviour, IPropertySource<IDescriptionSource> {
	[SwitchBladeInject] ICharacterTracker tracker;
    ValueDescription<int> Describer;

    protected override void Initialized () {
        this.InjectFields ();

        Describer = new ValueDescription<int>(tracker.RemainingShots);
    }

	private void Update () {
       Describer.Update (tracker.RemainingShots);
	}

    public bool TryGetProperty (out IDescriptionSource result) {
        // Initialize is called here and again inside Property; both calls come before Describer is
        // read.
        Initialize();
        result = Property;
        if(result != null) { return true; } return false;
    }
    public IDescriptionSource Property { get { Initialize(); return Describer; } }
}
