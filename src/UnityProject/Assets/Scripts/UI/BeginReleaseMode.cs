/*
 * Puts the injected SelectionToggleManager into release mode, calling Initialize first so the
 * injected field is filled.
 */
using DALRARA.SwitchBlade;

public class BeginReleaseMode : SwitchBladeInitializableBehaviour
{
    [SwitchBladeInject]
    private SelectionToggleManager SelectionToggleManager;

    protected override void Initialized()
    {
        this.InjectFields();
    }

    public void EnterReleaseSlugsMode()
    {
        Initialize();
        SelectionToggleManager.ReleaseModeToggle();
    }
}
