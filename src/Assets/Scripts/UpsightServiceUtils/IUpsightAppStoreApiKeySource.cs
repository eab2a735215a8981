namespace DALRARA.SwitchBlade.UpsightServiceUtils
{
	public interface IUpsightAppStoreApiKeySource : IUpsightApiKeySource
	{
		string iOSAppToken(bool isLive);
		string iOSPublicKey(bool isLive);
	}
}
