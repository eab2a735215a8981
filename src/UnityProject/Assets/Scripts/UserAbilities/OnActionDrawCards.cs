using DALRARA.SwitchBlade;
using UnityEngine;

/// <summary>
///     Class that contains implementation of drawing cards event from SendActions class
/// </summary>
public class OnActionDrawCards : MonoBehaviour, IActionResponder
{
    public int NumCardsToDraw = 1;

    public void DispatchEvent(ISwitchBladeWrapper provider = null)
    {
        if (provider != null)
        {
            var state = provider.Resolve<ICurrentTeamStateSource>(false);
            // Draws NumCardsToDraw from the top of the current team's deck; skipped when no state
            // is current.
            if (state.CurrentState != null)
            {
                state.CurrentState.Deck.DrawCards(NumCardsToDraw, SlugPowerDeckLocation.TopOfDeck);
            }
        }
    }
}
