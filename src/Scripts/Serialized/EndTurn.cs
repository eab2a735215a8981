/*
 * Button behaviour that ends the player turn through the injected controller. Each frame it is
 * interactable only while the controller allows ending the turn.
 */
using DALRARA.SwitchBlade;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class EndTurn : SwitchBladeBehaviour
{
    [Inject] private CombatSelectionController Controller;
    [SerializeField] public Button Button;

    private void Start()
    {
        this.InjectFields();
    }

    public void DoEndTurn()
    {
        Controller.EndPlayerTurn();
    }

    private void Update()
    {
        if (Button != null) Button.interactable = Controller.CanEndPlayerTurn;
    }
}
