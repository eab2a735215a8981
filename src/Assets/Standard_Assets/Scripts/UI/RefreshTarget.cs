namespace DALRARA.SwitchBlade.Util
{
	public interface RefreshTarget
	{
		void Refresh();
	}
}
