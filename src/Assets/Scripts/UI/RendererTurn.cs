/*
 * Each frame, shows ToEnable only while the current round's friendly flag equals FriendlyTurn and
 * hides it otherwise; a missing ToEnable is skipped.
 */
using UnityEngine;
using DALRARA.SwitchBlade;
using Zenject;

public class RendererTurn : SwitchBladeBehaviour
{
    [Inject]
    private CombatState Controller;

    public GameObject ToEnable;
    public bool FriendlyTurn = true;

    void Start()
    {
        this.InjectFields();
    }

    void Update()
    {
        if (ToEnable != null)
        {
            ToEnable.SetActive(Controller.RoundInfo.IsFriendlyRound == FriendlyTurn);
        }
    }
}
