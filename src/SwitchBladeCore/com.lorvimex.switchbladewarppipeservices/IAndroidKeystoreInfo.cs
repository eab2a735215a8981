namespace DALRARA.SwitchBlade.WarpPipe
{
	public interface IAndroidKeystoreInfo
	{
		string KeystorePath { get; }

		string KeystorePassword { get; }

		string KeystoreAlias { get; }

		string KeystoreAliasPassword { get; }
	}
}
