namespace DALRARA.SwitchBlade.UpsightServiceUtils
{
	public interface IUpsightAndroidApiKeySource : IUpsightApiKeySource
	{
		string AndroidAppToken(bool isLive);
		string AndroidPublicKey(bool isLive);
		string AndroidGCMSenderID();
	}
}
