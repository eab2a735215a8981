/*
 * Asks the player to confirm leaving the run. A localized prompt and a callback that loads the
 * cavern through the serialized BeginCavernProcedure are wrapped in a ConfirmationPopupInfo and
 * passed to the injected popup factory. The cavern load waits inside that callback and does not
 * run directly.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.LocalizationTools;
using System;
using UnityEngine;

public class ForfeitRequest : SwitchBladeInitializableBehaviour
{
    [SwitchBladeInject]
    private LocalizationService LocalizationService;

    [SerializeField]
    private BeginCavernProcedure BeginCavernProcedure;

    [SwitchBladeInject]
    private ISwitchBladeObjectFactory<ConfirmationPopupInfo, ConfirmationPopup> Factory;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public void PopupForfeitConfirmation()
    {
        Initialize();

        // Description text for forfeiting run
        string forfeitText = LocalizationService.GetLocalizedString(
                    "forfeit_confirm",
                    LocalizedTextCategory.ui.ToString());

        Action forfeitProcedure = () => 
        {
            // Proceed to forfeit the run and go back to cavern
            BeginCavernProcedure.LoadCavern();
        };

        ConfirmationPopupInfo info = new ConfirmationPopupInfo(forfeitText, forfeitProcedure);
        // This key string is set as the popup's TextOKOverride as it stands; unlike forfeitText,
        // it is not passed through LocalizationService here.
        info.TextOKOverride = "Player_Responds_Yes";

        Factory.Create(info);
    }

    private void Forfeit()
    {
        BeginCavernProcedure.LoadCavern();
    }
}
