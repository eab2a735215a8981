/*
 * Reports a release-build flag that is fixed when constructed.
 */
using DALRARA.SwitchBlade.Util.ReleaseBuildService;

public class SlugThreeBuildConfiguration : IReleaseBuildService
{
	public SlugThreeBuildConfiguration(bool isRelease)
	{
		IsReleaseBuild = isRelease;
	}

	public bool IsReleaseBuild { get; private set; }
}
