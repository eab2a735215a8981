/*
 * Shows a confirmation popup. It calls Initialize first, which runs field injection, and then
 * passes the given info to the injected popup factory.
 */
using DALRARA.SwitchBlade;

public class BeginConfirmationProcedure : SwitchBladeInitializableBehaviour
{
    [SwitchBladeInject]
    private ISwitchBladeObjectFactory<ConfirmationPopupInfo, ConfirmationPopup> Factory;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public void ShowConfirmationWindow(ConfirmationPopupInfo info)
    {
        Initialize();
        Factory.Create(info);
    }
}
