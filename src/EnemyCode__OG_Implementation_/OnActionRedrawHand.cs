/*
 * On dispatch, redraws the hand of the current team state's deck; nothing happens if the provider,
 * source or current state is null.
 */
using UnityEngine;
using DALRARA.SwitchBlade;


public class OnActionRedrawHand : MonoBehaviour,IActionResponder {

    public void DispatchEvent(ISwitchBladeWrapper provider = null) {
        if (provider != null) {
            var ctxSource = provider.Resolve<ICurrentTeamStateSource>(optional:true);
            if (ctxSource != null && ctxSource.CurrentState != null) {
                ctxSource.CurrentState.Deck.RedrawHand();
            }
        }
    }
}
