namespace DALRARA.SwitchBlade.Mobile
{
    public interface IAmazonApiKeySource
    {
    }
}
