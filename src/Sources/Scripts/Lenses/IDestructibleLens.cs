using System;

namespace DALRARA.SwitchBlade.Util.Lenses
{
	// A lens that reports when it is finished
	public interface IDestructibleLens : ILens
	{
		void Always(Action a);
	}

	public interface IDestructibleLens<T> : IDestructibleLens, ILens<T>
	{
	}
}
