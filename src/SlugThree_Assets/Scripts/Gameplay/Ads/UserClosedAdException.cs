using System;

namespace DALRARA.SwitchBlade.Ads
{
	public class UserClosedAdException : Exception
	{
		public UserClosedAdException() : base("User closed the ad")
		{
		}
	}
}
