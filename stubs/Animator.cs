// Stand-in for the engine's Animator and animation controller assets: a plain state machine. The
// default state "Idle" loops; SetTrigger enters the state configured for the trigger, else a state of
// that name, else ("Reset") the default state; a state lasts 1 s / speed unless configured, then goes
// to its next state and may send an animation event. Bool, int and float parameters are stored and read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public int shortNameHash;
		public int fullPathHash;
		public float normalizedTime;
	}

	/// <summary>The states, transitions and events that an animation controller asset would hold.</summary>
	public sealed class RuntimeAnimatorController : Object
	{
		internal sealed class StateDef
		{
			internal float length = 1f;
			internal string next;
			internal bool hold;
			internal string endEvent;
		}

		internal string defaultState = "Idle";
		internal readonly Dictionary<string, StateDef> states = new Dictionary<string, StateDef>();
		internal readonly List<string[]> triggers = new List<string[]>();
		internal readonly List<KeyValuePair<string, string>> boolRules = new List<KeyValuePair<string, string>>();

		public RuntimeAnimatorController Default(string state)
		{
			defaultState = state;
			return this;
		}

		/// <summary>A state that lasts length seconds, then goes to next (the default state if null).</summary>
		public RuntimeAnimatorController State(string name, float length = 1f, string next = null, string endEvent = null)
		{
			StateDef d = new StateDef();
			d.length = length;
			d.next = next;
			d.endEvent = endEvent;
			states[name] = d;
			return this;
		}

		/// <summary>A state that stays until something else moves the animator on.</summary>
		public RuntimeAnimatorController Hold(string name)
		{
			StateDef d = new StateDef();
			d.hold = true;
			states[name] = d;
			return this;
		}

		/// <summary>Trigger t leads to state to, from any state or only from state from.</summary>
		public RuntimeAnimatorController Trigger(string t, string to, string from = null)
		{
			triggers.Add(new[] { t, to, from });
			return this;
		}

		/// <summary>Setting bool parameter to value sends the animator to state to.</summary>
		public RuntimeAnimatorController Bool(string parameter, bool value, string to)
		{
			boolRules.Add(new KeyValuePair<string, string>(parameter + "=" + value, to));
			return this;
		}
	}

	public sealed class Animator : Behaviour
	{
		static readonly Dictionary<int, string> names = new Dictionary<int, string>();

		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;

		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		string state;
		float normalizedTime;

		public bool isInitialized { get { return true; } }

		/// <summary>The current state's name, for the host's screen.</summary>
		public string CurrentState {
			get {
				if (state == null) {
					Enter(DefaultState, 0);
				}
				return state;
			}
		}

		string DefaultState { get { return runtimeAnimatorController ? runtimeAnimatorController.defaultState : "Idle"; } }

		public static int StringToHash(string name)
		{
			// FNV-1a: stable across runs.
			unchecked {
				int h = (int)2166136261;
				foreach (char c in name) {
					h = (h ^ c) * 16777619;
				}
				lock (names) {
					names[h] = name;
				}
				return h;
			}
		}

		internal override void EngineEnable()
		{
			Enter(DefaultState, 0);
		}

		void Enter(string name, float t)
		{
			state = name;
			normalizedTime = t;
		}

		RuntimeAnimatorController.StateDef Def(string name)
		{
			RuntimeAnimatorController.StateDef d = null;
			if (runtimeAnimatorController) {
				runtimeAnimatorController.states.TryGetValue(name, out d);
			}
			return d;
		}

		internal void Tick(float dt)
		{
			string current = CurrentState;
			RuntimeAnimatorController.StateDef d = Def(current);
			float length = d != null && d.length > 0 ? d.length : 1f;
			normalizedTime += dt * speed / length;
			if (d == null || d.hold || normalizedTime < 1f) {
				return;
			}
			Enter(d.next ?? DefaultState, 0);
			if (d.endEvent != null) {
				gameObject.SendMessage(d.endEvent);
			}
		}

		public void SetTrigger(string name)
		{
			string current = CurrentState;
			string to = null;
			if (runtimeAnimatorController) {
				foreach (string[] t in runtimeAnimatorController.triggers) {
					if (t[0] == name && t[2] == current) {
						to = t[1];
					}
				}
				if (to == null) {
					foreach (string[] t in runtimeAnimatorController.triggers) {
						if (t[0] == name && t[2] == null) {
							to = t[1];
						}
					}
				}
				if (to == null && runtimeAnimatorController.states.ContainsKey(name)) {
					to = name;
				}
			}
			if (to == null && name == "Reset") {
				to = DefaultState;
			}
			if (to != null) {
				Enter(to, 0);
			}
		}

		/// <summary>A trigger leads to its state at once, so none is left pending to clear.</summary>
		public void ResetTrigger(string name)
		{
		}

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
			if (runtimeAnimatorController) {
				foreach (KeyValuePair<string, string> rule in runtimeAnimatorController.boolRules) {
					if (rule.Key == name + "=" + value && CurrentState != rule.Value) {
						Enter(rule.Value, 0);
					}
				}
			}
		}

		public bool GetBool(string name)
		{
			bool v;
			return bools.TryGetValue(name, out v) && v;
		}

		public void SetInteger(string name, int value)
		{
			ints[name] = value;
		}

		public int GetInteger(string name)
		{
			int v;
			return ints.TryGetValue(name, out v) ? v : 0;
		}

		public void SetFloat(string name, float value)
		{
			floats[name] = value;
		}

		public float GetFloat(string name)
		{
			float v;
			return floats.TryGetValue(name, out v) ? v : 0f;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.shortNameHash = StringToHash(CurrentState);
			info.fullPathHash = StringToHash("Base." + CurrentState);
			info.normalizedTime = normalizedTime;
			return info;
		}

		/// <summary>Jumps to the state with that short or full-path hash at normalizedTime.</summary>
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			string n;
			lock (names) {
				if (!names.TryGetValue(stateNameHash, out n)) {
					return;
				}
			}
			if (n.StartsWith("Base.", StringComparison.Ordinal)) {
				n = n.Substring(5);
			}
			Enter(n, normalizedTime);
		}
	}

	/// <summary>The legacy Animation component: plays its default clip.</summary>
	public sealed class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }

		public bool Play()
		{
			isPlaying = true;
			return true;
		}
	}
}
