// Stand-in for the Unity engine: animation (Animator stores its parameters; with a controller it plays the controller's states in order,
// each for its length (a state with none stays), or goes to a state when the trigger that the state names is set, calling OnStateEnter
// and OnStateExit of the state machine behaviours listed on each; nothing is drawn).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
		internal State[] states = new State[0];

		// A state of the controller's layer 0, as its asset lists it: name, length in seconds, the trigger that leads to it from any
		// state, and the behaviours' type names.
		internal class State
		{
			public string name;
			public float length;
			public string trigger;
			public string[] behaviours = new string[0];
			StateMachineBehaviour[] instances;

			internal StateMachineBehaviour[] Behaviours
			{
				get { return instances ?? (instances = behaviours.Select(b => (StateMachineBehaviour)ScriptableObject.CreateInstance(Resources.FindType(b))).ToArray()); }
			}
		}
	}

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
		// Layer 0's play of the controller: its current state (null: none yet, or one the controller does not hold, which stays still)
		// and the seconds spent in it; after a Play, the next step calls the exit of the state left and the enter of the new one.
		[NonSerialized] RuntimeAnimatorController.State current, left;
		[NonSerialized] AnimatorStateInfo leftInfo;
		[NonSerialized] float time;
		[NonSerialized] bool entering;

		public bool isInitialized { get { return runtimeAnimatorController != null; } }
		public int layerCount { get { return runtimeAnimatorController != null ? 1 : 0; } }
		public AnimatorControllerParameter[] parameters { get { return runtimeAnimatorController != null ? runtimeAnimatorController.parameters : new AnimatorControllerParameter[0]; } }

		// Plays the controllers' states of the enabled animators of active objects by the frame's time.
		internal static void Step(float deltaTime)
		{
			foreach (var animator in EngineLoop.objects.ToArray().SelectMany(g => g.components.OfType<Animator>().ToArray()))
				if (!animator.destroyed && animator.isActiveAndEnabled && animator.runtimeAnimatorController != null) animator.Advance(deltaTime);
		}

		// The first step enters the first state; then each state passes to the next when its length has run; the last one, and one
		// without a length, stays; a set trigger that a state names leads to that state.
		void Advance(float deltaTime)
		{
			var all = runtimeAnimatorController.states;
			if (!states.ContainsKey(0))
			{
				if (all.Length == 0) return;
				Enter(all[0], 0f);
			}
			else if (!entering) time += deltaTime;
			var triggered = all.FirstOrDefault(s => s.trigger != null && Get<bool>(Hash(s.trigger)));
			if (triggered != null)
			{
				values[Hash(triggered.trigger)] = false;
				Enter(triggered, 0f);
			}
			while (!destroyed && isActiveAndEnabled)
			{
				if (entering)
				{
					entering = false;
					var from = left;
					left = null;
					if (from != null) foreach (var b in from.Behaviours) b.OnStateExit(this, leftInfo, 0);
					if (current != null) foreach (var b in current.Behaviours) b.OnStateEnter(this, Info(current), 0);
					continue;
				}
				int next = Array.IndexOf(all, current) + 1;
				if (current == null || next == 0 || next >= all.Length || current.length <= 0f || time < current.length) break;
				Enter(all[next], time - current.length);
			}
			if (current != null) states[0] = Info(current);
		}

		// Makes the state current at once (its enter is called by the next step), leaving the one whose enter was called.
		void Enter(RuntimeAnimatorController.State state, float seconds)
		{
			if (!entering && current != null)
			{
				left = current;
				leftInfo = Info(current);
			}
			entering = true;
			current = state;
			time = seconds;
			if (state != null) states[0] = Info(state);
		}

		AnimatorStateInfo Info(RuntimeAnimatorController.State state)
		{
			return new AnimatorStateInfo { stateName = state.name, normalizedTime = state.length > 0f ? time / state.length : 0f };
		}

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

		// Plays the named state from the given normalized time; a state of the controller then runs on from there.
		public void Play(string stateName, int layer, float normalizedTime)
		{
			var state = layer == 0 && runtimeAnimatorController != null ? runtimeAnimatorController.states.FirstOrDefault(s => s.name == stateName) : null;
			if (layer == 0) Enter(state, state != null ? normalizedTime * state.length : 0f);
			if (state == null) states[layer] = new AnimatorStateInfo { stateName = stateName, normalizedTime = normalizedTime };
		}
	}

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }

		public bool Play() { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
	}
}
