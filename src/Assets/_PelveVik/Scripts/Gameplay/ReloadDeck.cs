/*
 * Reloads the friendly player's deck on request, using the injected combat state and constants.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.Internal;

public class ReloadDeck : MonoBehaviour
{
    [SwitchBladeInject]
    private CombatState State;

    [SwitchBladeInject]
    private CombatConstants Constants;

    // Use this for initialization
    void Start ()
    {
        this.InjectFields();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void ReplenishDeck()
    {
        var player = State.FriendlyState;
        // Other deck types are left untouched and nothing is spent.
        if (player.Deck is MutableSlugPowerDeck)
        {
            var deck = (MutableSlugPowerDeck)player.Deck;
            deck.DrawIntoDeckFromDiscardPile(deck.DeckSize);
            deck.DrawCards(Constants.CardsPerHand, SlugPowerDeckLocation.TopOfDeck);
            // After drawing, mana is drained: the curve is lowered by 99 and all current mana is
            // spent.
            player.AugmentManaCurve(-99);
            State.FriendlyState.SpendMana(State.FriendlyState.CurrentMana);
        }
    }
}
