// Stand-in for Full Inspector: the base classes whose serialized fields it draws in the editor.
using UnityEngine;

namespace FullInspector
{
	public class BaseScriptableObject : ScriptableObject { }

	public class BaseBehavior : MonoBehaviour
	{
		protected virtual void Awake() { }
	}
}
