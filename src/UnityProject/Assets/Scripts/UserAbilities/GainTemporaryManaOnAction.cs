using DALRARA.SwitchBlade;
using UnityEngine;

public class GainTemporaryManaOnAction : MonoBehaviour, IActionResponder
{
    public int Mana = 1;

    public void DispatchEvent(ISwitchBladeWrapper provider = null)
    {
        if (provider != null)
        {
            var stateSrouce = provider.Resolve<ICurrentTeamStateSource>();
            if (stateSrouce != null && stateSrouce.CurrentState != null)
            {
                stateSrouce.CurrentState.GainMana(Mana);
            }
        }
    }
}
