using System.Collections.Generic;

namespace DALRARA.SwitchBlade.Util.Lenses
{
	public interface ILensManager
	{
		IList<ILens> Lenses { get; }
	}

	public interface ILensManager<T> : ILensManager
	{
	}
}
