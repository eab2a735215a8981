using DALRARA.SwitchBlade.Util.ReleaseBuildService;

namespace DALRARA.SwitchBlade.UpsightServiceUtils
{
	public class UpsightService
	{
		private IUpsightApiKeySource KeySource;
		private bool IsLive;

		public UpsightService(IUpsightApiKeySource keySource, IReleaseBuildService releaseBuildService)
		{
			KeySource = keySource;
			IsLive = releaseBuildService.IsReleaseBuild;
		}

		public string AppToken { get; private set; }
		public string PublicKey { get; private set; }
		public string PushSenderId { get; private set; }
		public bool IsRegisteredForPushNotifications { get; private set; }

		public void Initialize()
		{
			IUpsightAndroidApiKeySource android = KeySource as IUpsightAndroidApiKeySource;
			if (android != null)
			{
				AppToken = android.AndroidAppToken(IsLive);
				PublicKey = android.AndroidPublicKey(IsLive);
			}
			else
			{
				IUpsightAppStoreApiKeySource appStore = (IUpsightAppStoreApiKeySource)KeySource;
				AppToken = appStore.iOSAppToken(IsLive);
				PublicKey = appStore.iOSPublicKey(IsLive);
			}
		}

		public void RegisterForPushNotifications()
		{
			IUpsightAndroidApiKeySource android = KeySource as IUpsightAndroidApiKeySource;
			if (android != null)
			{
				PushSenderId = android.AndroidGCMSenderID();
			}
			IsRegisteredForPushNotifications = true;
		}
	}
}
