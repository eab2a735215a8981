/*
 * Adds Mana to the current team state when dispatched. A null provider, a missing state source or
 * no current state makes it do nothing.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class GainTemporaryManaOnAction : MonoBehaviour, IActionResponder
{
    public int Mana = 1;

    public void DispatchEvent(ISwitchBladeWrapper provider = null)
    {
        if (provider != null)
        {
            var stateSource = provider.Resolve<ICurrentTeamStateSource>();
            if (stateSource != null && stateSource.CurrentState != null)
            {
                stateSource.CurrentState.GainMana(Mana);
            }
        }
    }
}
