/*
 * Publishes the friendly deck's card count as a description. A ValueDescription is seeded with the
 * count on initialization, and the current count is pushed into it every frame.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util;
using Zenject;

public class DescribeDeck : SwitchBladeInitializableBehaviour, IPropertySource<IDescriptionSource> {
    [SwitchBladeInject] CombatState State;
    ValueDescription<int> Describer;
    
    protected override void Initialized () {
        this.InjectFields ();

        var deckCount = State.FriendlyState.Deck.CardsInDeck.Count;
        Describer = new ValueDescription<int>(deckCount);
    }

	private void Update () {
        var deckCount = State.FriendlyState.Deck.CardsInDeck.Count;
        Describer.Update (deckCount);
	}

    public bool TryGetProperty (out IDescriptionSource result) {
        // Calls Initialize before reading Describer, which is only assigned inside Initialized.
        Initialize();
        result = Property;
        if(result != null) { return true; } return false;
    }
    public IDescriptionSource Property { get { Initialize(); return Describer; } }
}
