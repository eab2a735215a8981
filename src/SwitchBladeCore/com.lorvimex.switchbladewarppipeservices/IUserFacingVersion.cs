namespace DALRARA.SwitchBlade.WarpPipe
{
	public interface IUserFacingVersion
	{
		int MajorVersion { get; }

		int MinorVersion { get; }

		int MaintenanceReleaseVersion { get; }
	}
}
