// Stand-in for the Unity engine: animation (Animator stores its parameters and current states; nothing is animated).
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object { public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0]; }

	public class AnimatorControllerParameter
	{
		public string name;
		public int nameHash { get { return Animator.Hash(name); } }
	}

	public struct AnimatorStateInfo
	{
		internal string stateName;
		public float normalizedTime;

		public bool IsName(string name) { return stateName == name; }
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		readonly Dictionary<int, object> values = new Dictionary<int, object>();
		readonly Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();

		public bool isInitialized { get { return runtimeAnimatorController != null; } }
		public int layerCount { get { return runtimeAnimatorController != null ? 1 : 0; } }
		public AnimatorControllerParameter[] parameters { get { return runtimeAnimatorController != null ? runtimeAnimatorController.parameters : new AnimatorControllerParameter[0]; } }

		// Plays the controllers' states of the active animators by the frame's time (filled in with the states).
		internal static void Step(float deltaTime) { }

		internal static int Hash(string name) { return name == null ? 0 : name.GetHashCode(); }

		T Get<T>(int id) { object value; return values.TryGetValue(id, out value) && value is T ? (T)value : default(T); }

		public void SetBool(string name, bool value) { values[Hash(name)] = value; }
		public void SetBool(int id, bool value) { values[id] = value; }
		public bool GetBool(string name) { return Get<bool>(Hash(name)); }
		public void SetFloat(int id, float value) { values[id] = value; }
		public float GetFloat(string name) { return Get<float>(Hash(name)); }
		public void SetInteger(int id, int value) { values[id] = value; }
		public int GetInteger(string name) { return Get<int>(Hash(name)); }
		public void SetTrigger(string name) { values[Hash(name)] = true; }
		public void SetTrigger(int id) { values[id] = true; }
		public void ResetTrigger(int id) { values[id] = false; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo state;
			states.TryGetValue(layerIndex, out state);
			return state;
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			states[layer] = new AnimatorStateInfo { stateName = stateName, normalizedTime = normalizedTime };
		}
	}

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }

		public bool Play() { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
	}
}
