// Stand-in for the Unity engine: input (mouse button 0 is down while the host's part holds a touch; no keys).
namespace UnityEngine
{
	public enum KeyCode { K = 107 }

	public static class Input
	{
		public static bool multiTouchEnabled = true;

		// The host's part: the screen point held down by a touch, null when none is.
		public static Vector3? Held;

		public static Vector3 mousePosition { get { return Held ?? Vector3.zero; } }

		public static bool GetMouseButton(int button) { return button == 0 && Held.HasValue; }
		public static bool GetKeyDown(KeyCode key) { return false; }
	}
}
