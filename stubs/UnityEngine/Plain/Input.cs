// Stand-in for the Unity engine: input (nothing is ever pressed).
namespace UnityEngine
{
	public enum KeyCode { K = 107 }

	public static class Input
	{
		public static bool multiTouchEnabled = true;
		public static Vector3 mousePosition { get { return Vector3.zero; } }

		public static bool GetMouseButton(int button) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
	}
}
