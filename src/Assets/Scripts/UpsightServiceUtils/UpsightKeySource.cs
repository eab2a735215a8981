/*
 * Returns fixed per-platform keys for the analytics and push service. The Android token and public
 * key ignore isLive and return one value each. The iOS token and key return the live constants
 * when isLive is true and the QA constants otherwise.
 */
namespace DALRARA.SwitchBlade.UpsightServiceUtils
{
	public class UpsightKeySource : IUpsightAppStoreApiKeySource, IUpsightAndroidApiKeySource
	{
		private const string kAndroidAppToken = "YOUR_ANDROID_APP_TOKEN";
		private const string kAndroidPublicKey = "YOUR_ANDROID_PUBLIC_KEY";
		/// <summary>
		/// Sender ID for Android push messaging.
		/// </summary>
		private const string kAndroidGCMSenderID = "YOUR_GCM_SENDER_ID";

		private const string kIOSAppTokenQA = "YOUR_IOS_QA_APP_TOKEN";
		private const string kIOSPublicKeyQA = "YOUR_IOS_QA_PUBLIC_KEY";

		private const string kIOSAppToken = "YOUR_IOS_APP_TOKEN";
		private const string kIOSPublicKey = "YOUR_IOS_PUBLIC_KEY";

		public string AndroidAppToken(bool isLive)
		{
			return kAndroidAppToken;
		}

		public string AndroidPublicKey(bool isLive)
		{
			return kAndroidPublicKey;
		}

		public string AndroidGCMSenderID()
		{
			return kAndroidGCMSenderID;
		}

		public string iOSAppToken(bool isLive)
		{
			if (isLive)
			{
				return kIOSAppToken;
			}
			else
			{
				return kIOSAppTokenQA;
			}
		}

		public string iOSPublicKey(bool isLive)
		{
			if (isLive)
			{
				return kIOSPublicKey;
			}
			else
			{
				return kIOSPublicKeyQA;
			}
		}
	}
}
