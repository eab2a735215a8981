namespace DALRARA.SwitchBlade.WarpPipe
{
	public interface IWarpPipeAndroidVersioning
	{
		int VersionCodeOffset { get; }
	}
}
