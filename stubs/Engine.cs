// Stand-in for the engine's player loop, driven by the host program (example/): scenes and prefabs
// built by registered builders, the frame loop (Start, Update, coroutines, animators, destroys,
// scene loads), message dispatch, Instantiate's copy and the host's input, sound and log records.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Seconds of one frame before timeScale.</summary>
		public static float FrameStep = 0.05f;

		static readonly List<GameObject> live = new List<GameObject>();
		static readonly List<GameObject> pendingDestroy = new List<GameObject>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static List<GameObject> building;
		static int pendingScene = -1;

		/// <summary>Names of the clips started since the host last cleared it.</summary>
		public static readonly List<string> Sounds = new List<string>();
		/// <summary>Debug.Log lines and script errors since the host last cleared it.</summary>
		public static readonly List<string> Log = new List<string>();
		public static readonly List<string> Errors = new List<string>();

		public static int ActiveSceneIndex { get; private set; }
		public static string ActiveSceneName { get; private set; }

		internal static IEnumerable<GameObject> LiveObjects { get { return live.ToArray(); } }

		public static IList<GameObject> Objects { get { return live.AsReadOnly(); } }

		/// <summary>Destroys everything, prefabs and kept objects included, and starts the clock again.</summary>
		public static void Reset()
		{
			foreach (GameObject g in live.ToArray()) {
				DestroyNow(g);
			}
			live.Clear();
			pendingDestroy.Clear();
			prefabs.Clear();
			scenes.Clear();
			pendingScene = -1;
			ActiveSceneIndex = -1;
			ActiveSceneName = string.Empty;
			Sounds.Clear();
			Log.Clear();
			Errors.Clear();
			Time.Reset();
			Input.Reset();
			Random.InitState(1);
			Resources.Clear();
			PlayerPrefs.Reload();
		}

		public static void RegisterScene(int buildIndex, string name, Action build)
		{
			scenes[buildIndex] = new KeyValuePair<string, Action>(name, build);
		}

		/// <summary>
		/// Builds a template outside every scene: it never wakes, updates or is found until instantiated.
		/// </summary>
		public static GameObject RegisterPrefab(string name, Func<GameObject> build)
		{
			List<GameObject> outer = building;
			building = new List<GameObject>();
			GameObject root;
			try {
				root = build();
			}
			finally {
				foreach (GameObject g in building) {
					g.template = true;
					live.Remove(g);
				}
				building = outer;
			}
			root.name = name;
			prefabs[name] = root;
			return root;
		}

		public static GameObject Prefab(string name)
		{
			GameObject g;
			return prefabs.TryGetValue(name, out g) ? g : null;
		}

		/// <summary>Builds scene buildIndex now, after destroying what no DontDestroyOnLoad keeps.</summary>
		public static void LoadScene(int buildIndex)
		{
			KeyValuePair<string, Action> scene;
			if (!scenes.TryGetValue(buildIndex, out scene)) {
				throw new ArgumentException("Scene " + buildIndex + " is not registered");
			}
			foreach (GameObject g in live.ToArray()) {
				if (!g.transform.root.go.persistent) {
					DestroyNow(g);
				}
			}
			ActiveSceneIndex = buildIndex;
			ActiveSceneName = scene.Key;
			Build(scene.Value);
		}

		internal static void RequestScene(int buildIndex)
		{
			pendingScene = buildIndex;
		}

		/// <summary>Objects made inside build wake only after it returns, with their fields set.</summary>
		static void Build(Action build)
		{
			List<GameObject> outer = building;
			building = new List<GameObject>();
			List<GameObject> made;
			try {
				build();
			}
			finally {
				made = building;
				building = outer;
			}
			Wake(made);
		}

		static void Wake(List<GameObject> made)
		{
			if (building != null) {
				building.AddRange(made);
				return;
			}
			foreach (GameObject g in made) {
				if (!g.destroyed && !g.template && g.activeInHierarchy) {
					foreach (Component c in g.components.ToArray()) {
						EnableComponent(c);
					}
				}
			}
		}

		internal static void Register(GameObject g)
		{
			if (building != null) {
				building.Add(g);
			}
			live.Add(g);
		}

		internal static void ComponentAdded(Component c)
		{
			if (building == null && !c.go.template && c.go.activeInHierarchy) {
				EnableComponent(c);
			}
		}

		static void EnableComponent(Component c)
		{
			if (c.destroyed) {
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.awoken) {
				mb.awoken = true;
				Send(mb, "Awake");
			}
			Behaviour b = c as Behaviour;
			if (b == null || b.enabled) {
				c.EngineEnable();
				if (mb != null) {
					Send(mb, "OnEnable");
				}
			}
		}

		static void DisableComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || b.enabled) {
				c.EngineDisable();
				if (c is MonoBehaviour) {
					Send(c, "OnDisable");
				}
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) {
				mb.StopAllCoroutines();
			}
		}

		/// <summary>Runs OnEnable/OnDisable below g when its active-in-hierarchy state changed.</summary>
		internal static void ActiveChanged(GameObject g, bool was)
		{
			if (g.template || g.destroyed || building != null && building.Contains(g)) {
				return;
			}
			bool now = g.activeInHierarchy;
			if (now == was) {
				return;
			}
			Propagate(g, now);
		}

		static void Propagate(GameObject g, bool now)
		{
			if (!g.activeSelfValue) {
				return;
			}
			foreach (Component c in g.components.ToArray()) {
				if (now) {
					EnableComponent(c);
				}
				else {
					DisableComponent(c);
				}
			}
			foreach (Transform t in g.transform.children.ToArray()) {
				Propagate(t.go, now);
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.go == null || b.go.template || !b.go.activeInHierarchy || building != null) {
				return;
			}
			if (b.enabled) {
				MonoBehaviour mb = b as MonoBehaviour;
				if (mb != null && !mb.awoken) {
					mb.awoken = true;
					Send(mb, "Awake");
				}
				b.EngineEnable();
				if (mb != null) {
					Send(mb, "OnEnable");
				}
			}
			else {
				b.EngineDisable();
				if (b is MonoBehaviour) {
					Send(b, "OnDisable");
				}
			}
		}

		/// <summary>Calls a script's message method (any visibility, no arguments) if it has one.</summary>
		internal static bool Send(Component c, string method)
		{
			MethodInfo m = Method(c.GetType(), method);
			if (m == null) {
				return false;
			}
			try {
				// The return value is dropped, so a Start or other message written as an
				// IEnumerator never runs its body here, while Unity runs an IEnumerator Start as a
				// coroutine.
				m.Invoke(c, null);
			}
			catch (TargetInvocationException e) {
				Error(e.InnerException);
			}
			return true;
		}

		internal static MethodInfo Method(Type type, string method)
		{
			string key = type.FullName + ":" + method;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m)) {
				for (Type t = type; t != null && m == null; t = t.BaseType) {
					m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				methods[key] = m;
			}
			return m;
		}

		internal static void Error(Exception e)
		{
			string line = "ERROR " + e.GetType().Name + ": " + e.Message + " " + FirstFrame(e);
			Errors.Add(line + "\n" + e.StackTrace);
			Log.Add(line);
		}

		static string FirstFrame(Exception e)
		{
			string trace = e.StackTrace ?? string.Empty;
			int i = trace.IndexOf(" at ", StringComparison.Ordinal);
			if (i < 0) {
				return string.Empty;
			}
			int end = trace.IndexOf('\n', i);
			return "(" + (end < 0 ? trace.Substring(i + 4) : trace.Substring(i + 4, end - i - 4)).Trim() + ")";
		}

		internal static void Destroy(Object obj)
		{
			GameObject g = obj as GameObject;
			if (g != null) {
				if (!g.destroyed && !pendingDestroy.Contains(g)) {
					pendingDestroy.Add(g);
				}
				return;
			}
			Component c = obj as Component;
			// A component is disabled, sent OnDestroy and taken off its object at once, whereas
			// Unity delays every Destroy until the current Update loop ends; a Transform is
			// removed here like any other component, though Unity refuses to destroy one.
			if (c != null && !c.destroyed) {
				if (c.go.activeInHierarchy) {
					DisableComponent(c);
				}
				Send(c, "OnDestroy");
				c.destroyed = true;
				c.go.components.Remove(c);
			}
		}

		static void DestroyNow(GameObject g)
		{
			if (g.destroyed) {
				return;
			}
			if (g.activeInHierarchy) {
				Propagate(g, false);
			}
			Kill(g);
			if (g.transform.parentValue != null) {
				g.transform.parentValue.children.Remove(g.transform);
				g.transform.parentValue = null;
			}
		}

		static void Kill(GameObject g)
		{
			foreach (Transform t in g.transform.children.ToArray()) {
				Kill(t.go);
			}
			foreach (Component c in g.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.awoken) {
					Send(mb, "OnDestroy");
				}
				if (mb != null) {
					mb.StopAllCoroutines();
				}
				c.destroyed = true;
			}
			g.destroyed = true;
			live.Remove(g);
		}

		/// <summary>Runs one frame of FrameStep seconds.</summary>
		public static void Frame()
		{
			Time.Advance(FrameStep);
			Input.Dispatch();

			// Of the per-frame messages only Start and Update go out here, plus OnAnimatorMove
			// after an Animator ticks; Unity also sends FixedUpdate and LateUpdate, which this
			// stub never calls.
			List<MonoBehaviour> scripts = Scripts();
			foreach (MonoBehaviour mb in scripts) {
				if (!mb.started && mb.isActiveAndEnabled && !mb.destroyed) {
					mb.started = true;
					Send(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in scripts) {
				if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) {
					Send(mb, "Update");
				}
			}
			foreach (MonoBehaviour mb in Scripts()) {
				foreach (Coroutine c in mb.coroutines.ToArray()) {
					if (!mb.destroyed && mb.go.activeInHierarchy) {
						c.Tick();
					}
				}
			}
			foreach (GameObject g in live.ToArray()) {
				if (!g.activeInHierarchy) {
					continue;
				}
				foreach (Component c in g.components.ToArray()) {
					Animator a = c as Animator;
					if (a != null && a.enabled && !a.destroyed) {
						a.Tick(Time.deltaTime);
						foreach (Component s in g.components.ToArray()) {
							if (s is MonoBehaviour && ((MonoBehaviour)s).isActiveAndEnabled) {
								Send(s, "OnAnimatorMove");
							}
						}
					}
					AudioSource src = c as AudioSource;
					if (src != null) {
						src.Tick(Time.unscaledDeltaTime);
					}
					ParticleSystem ps = c as ParticleSystem;
					if (ps != null) {
						ps.Tick(Time.deltaTime);
					}
				}
			}

			foreach (GameObject g in pendingDestroy.ToArray()) {
				DestroyNow(g);
			}
			pendingDestroy.Clear();

			if (pendingScene >= 0) {
				int scene = pendingScene;
				pendingScene = -1;
				LoadScene(scene);
			}
			Input.EndFrame();
		}

		/// <summary>Runs frames for the given seconds of unscaled time.</summary>
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameStep));
			for (int i = 0; i < frames; i++) {
				Frame();
			}
		}

		static List<MonoBehaviour> Scripts()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in live.ToArray()) {
				foreach (Component c in g.components) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) {
						list.Add(mb);
					}
				}
			}
			return list;
		}

		internal static Object Instantiate(Object original)
		{
			Component comp = original as Component;
			GameObject source = comp != null ? comp.go : original as GameObject;
			if (source == null) {
				throw new ArgumentException("Instantiate takes a GameObject or a Component");
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<GameObject> outer = building;
			building = new List<GameObject>();
			GameObject copy;
			List<GameObject> made;
			try {
				copy = CopyTree(source, map);
				foreach (KeyValuePair<Object, Object> pair in map) {
					if (pair.Key is Component) {
						CopyFields(pair.Key, pair.Value, map);
					}
				}
				copy.transform.m_LocalPosition = source.transform.position;
				copy.name = source.name + "(Clone)";
			}
			finally {
				made = building;
				building = outer;
			}
			Wake(made);
			return comp != null ? map[comp] : copy;
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
			copy.activeSelfValue = source.activeSelfValue;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components) {
				if (!(c is Transform)) {
					map[c] = copy.AddComponent(c.GetType());
				}
			}
			foreach (Transform child in source.transform.children) {
				GameObject cc = CopyTree(child.go, map);
				cc.transform.parentValue = copy.transform;
				copy.transform.children.Add(cc.transform);
			}
			return copy;
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) {
				return false;
			}
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		/// <summary>Copies the serialized fields, pointing references into the copied tree at the copy.</summary>
		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!Serialized(f)) {
						continue;
					}
					object value;
					if (CopyValue(f.GetValue(from), f.FieldType, map, out value)) {
						f.SetValue(to, value);
					}
				}
			}
		}

		static bool CopyValue(object value, Type type, Dictionary<Object, Object> map, out object result)
		{
			result = value;
			if (value == null) {
				return true;
			}
			Object o = value as Object;
			if (o != null) {
				Object mapped;
				if (map.TryGetValue(o, out mapped)) {
					result = mapped;
				}
				return true;
			}
			Type vt = value.GetType();
			if (vt.IsPrimitive || vt.IsEnum || vt == typeof(string) || vt.IsValueType) {
				return true;
			}
			UnityEventBase ev = value as UnityEventBase;
			if (ev != null) {
				result = ev.CopyFor(map);
				return true;
			}
			if (vt.IsArray) {
				Array src = (Array)value;
				Array arr = Array.CreateInstance(vt.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) {
					object item;
					CopyValue(src.GetValue(i), vt.GetElementType(), map, out item);
					arr.SetValue(item, i);
				}
				result = arr;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>)) {
				IList list = (IList)Activator.CreateInstance(vt);
				foreach (object element in (IList)value) {
					object item;
					CopyValue(element, vt.GetGenericArguments()[0], map, out item);
					list.Add(item);
				}
				result = list;
				return true;
			}
			if (vt.IsDefined(typeof(SerializableAttribute), false)) {
				object copy = Activator.CreateInstance(vt);
				CopyFields(value, copy, map);
				result = copy;
				return true;
			}
			return false;
		}
	}
}
