// Stand-in for More Effective Coroutines: imported by the game, nothing of it is called.
namespace MEC
{
	internal class Placeholder { }
}
