using System.Collections.Generic;

namespace DALRARA.SwitchBlade
{
	public interface IDescriptionDictionary
	{
		Dictionary<string, string> DescDictionary { get; }
	}
}
