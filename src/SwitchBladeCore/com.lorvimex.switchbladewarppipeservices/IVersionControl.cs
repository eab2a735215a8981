namespace DALRARA.SwitchBlade.VersionControl
{
	public interface IVersionControl
	{
		int GetCurrentChangesetNumber();

		string GetCurrentChangesetString();
	}
}
