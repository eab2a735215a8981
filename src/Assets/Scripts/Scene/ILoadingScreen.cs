using DALRARA.SwitchBlade.Util.Lenses;

namespace DALRARA.SwitchBlade
{
	public interface ILoadingScreen
	{
		bool IsDisplayingLoadScreen { get; }

		ILens CreateLens();
	}
}
