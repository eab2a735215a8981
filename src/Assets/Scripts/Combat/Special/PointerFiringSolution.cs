using DALRARA.SwitchBlade;

public class PointerFiringSolution : SwitchBladeInitializableBehaviour
{
    [SwitchBladeInject]
    private IPointerFiringSolutionVisGenerator Gen;

    public IPointerFiringSolutionVisGenerator VisGenerator { get { Initialize(); return Gen; } }

    protected override void Initialized()
    {
        this.InjectFields();
    }
}
