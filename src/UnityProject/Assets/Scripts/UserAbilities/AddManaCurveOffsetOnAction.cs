/*
 * On dispatch, resolves the current team state and calls AugmentManaCurve with RoundsToAdd.
 * Nothing happens when no state is current. Fields are injected in Start.
 */
using DALRARA.SwitchBlade;
using UnityEngine;

public class AddManaCurveOffsetOnAction : MonoBehaviour, IActionResponder
{
    public int RoundsToAdd = 1;

    private void Start()
    {
        this.InjectFields();
    }

    public void DispatchEvent(ISwitchBladeWrapper provider = null)
    {
        var stateSource = provider.Resolve<ICurrentTeamStateSource>(false);
        if (stateSource.CurrentState != null)
        {
            stateSource.CurrentState.AugmentManaCurve(RoundsToAdd);
        }
    }
}
