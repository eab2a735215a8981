namespace DALRARA.SwitchBlade.Util.AnimParameters
{
	public enum LimitAnimParameterType
	{
		Float,
		Bool,
		Trigger
	}
}
