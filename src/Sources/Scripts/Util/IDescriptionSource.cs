using System;

namespace DALRARA.SwitchBlade
{
	public interface IDescriptionSource
	{
		string Description { get; }
		event Action<string> OnUpdate;
	}
}
