namespace DALRARA.SwitchBlade
{
	public interface IActionResponder
	{
		void DispatchEvent(ISwitchBladeWrapper provider = null);
	}
}
