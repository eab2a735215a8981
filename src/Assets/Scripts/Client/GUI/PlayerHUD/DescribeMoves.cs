/*
 * Publishes the tracked character's remaining moves as a description. It is created from the count
 * on initialization and refreshed every frame.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using UnityEngine.UI;
using Zenject;

public class DescribeMoves : SwitchBladeInitializableBehaviour, IPropertySource<IDescriptionSource> {
	[SwitchBladeInject] ICharacterTracker tracker;
    ValueDescription<int> Describer;

    protected override void Initialized () {
        this.InjectFields ();

        Describer = new ValueDescription<int>(tracker.RemainingMoves);
    }

	private void Update () {
       Describer.Update (tracker.RemainingMoves);
	}

    public bool TryGetProperty (out IDescriptionSource result) {
        // Reading Property calls Initialize, so Describer is assigned before it is returned.
        result = Property;
        if(result != null) { return true; } return false;
    }
    public IDescriptionSource Property { get { Initialize(); return Describer; } }
}
