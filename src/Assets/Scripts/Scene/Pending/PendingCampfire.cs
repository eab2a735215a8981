/// <summary>
/// Pending-scene holder whose payload only says whether to show the logo on startup.
/// </summary>
public class PendingCampfire : PendingScene<PendingCampfireInfo>
{

}

public struct PendingCampfireInfo
{
	public readonly bool ShowLogoOnStartup;

	public PendingCampfireInfo(bool showLogoOnStartup)
	{
		ShowLogoOnStartup = showLogoOnStartup;
	}

}
