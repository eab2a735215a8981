using System.Collections.Generic;

namespace DALRARA.SwitchBlade.Util.Lenses
{
	public interface ILensManagerWithDataType<F>
	{
		IList<ILens<F>> Lenses { get; }
	}
}
