namespace DALRARA.SwitchBlade.UpsightServiceUtils
{
	public interface IUpsightApiKeySource
	{
	}
}
