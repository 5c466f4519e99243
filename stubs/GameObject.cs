// Stand-in for the engine's scene graph: GameObject, Component, Behaviour, MonoBehaviour, Transform
// and RectTransform, with activation, component lookup, hierarchy and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool template;
		internal bool persistent;
		Transform transformValue;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
			transformValue = rect ? new RectTransform() : new Transform();
			transformValue.go = this;
			this.components.Add(transformValue);
			Engine.Register(this);
			foreach (Type t in components) {
				if (t != typeof(RectTransform) && t != typeof(Transform)) {
					AddComponent(t);
				}
			}
		}

		public Transform transform { get { return transformValue; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy {
			get {
				if (destroyed || !activeSelfValue) {
					return false;
				}
				Transform p = transformValue.parentValue;
				return p == null || p.go.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (value == activeSelfValue) {
				return;
			}
			bool was = activeInHierarchy;
			activeSelfValue = value;
			Engine.ActiveChanged(this, was);
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.go = this;
			components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) {
				if (c is T && !c.destroyed) {
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject g, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !g.activeInHierarchy) {
				return;
			}
			foreach (Component c in g.components) {
				if (c is T && !c.destroyed) {
					found.Add((T)(object)c);
				}
			}
			foreach (Transform child in g.transform.children) {
				Collect(child.go, includeInactive, found);
			}
		}

		public void SendMessage(string methodName)
		{
			// A method that no script has is passed over silently here; Unity's SendMessage, whose
			// default option requires a receiver, logs an error in that case.
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour) {
					Engine.Send(c, methodName);
				}
			}
		}

		/// <summary>Active objects of the running scenes only; prefabs are never found.</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject g in Engine.LiveObjects) {
				if (g.name == name && g.activeInHierarchy) {
					return g;
				}
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }

		public Transform transform { get { return go.transform; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }

		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }

		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }

		/// <summary>Called by the engine when the object becomes active or the component enabled.</summary>
		internal virtual void EngineEnable() { }

		internal virtual void EngineDisable() { }
	}

	public class Behaviour : Component
	{
		[SerializeField]
		bool m_Enabled = true;

		public bool enabled {
			get { return m_Enabled; }
			set {
				if (value == m_Enabled) {
					return;
				}
				m_Enabled = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && go != null && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutine.Start(this, routine);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray()) {
				c.Stop();
			}
			coroutines.Clear();
		}

		/// <summary>Stops the coroutines started from the iterator method of that name.</summary>
		public void StopCoroutine(string methodName)
		{
			// Any running coroutine whose iterator method has this name stops, however it was
			// started; Unity's StopCoroutine(string) stops only coroutines started with
			// StartCoroutine(string).
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.methodName == methodName) {
					c.Stop();
					coroutines.Remove(c);
				}
			}
		}
	}

	public class Transform : Component, IEnumerable
	{
		[SerializeField]
		internal Vector3 m_LocalPosition;
		[SerializeField]
		internal Quaternion m_LocalRotation;
		[SerializeField]
		internal Vector3 m_LocalScale = Vector3.one;

		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent {
			get { return parentValue; }
			set { SetParent(value, true); }
		}

		public Transform root {
			get { return parentValue == null ? this : parentValue.root; }
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentValue) {
				return;
			}
			Vector3 pos = position;
			Vector3 scale = lossyScale;
			// Only the z component of the world rotation is kept and fed back through Euler(0, 0,
			// …), whereas Unity keeps the whole world rotation when the world position stays.
			float rot = rotation.z;
			bool was = go.activeInHierarchy;
			if (parentValue != null) {
				parentValue.children.Remove(this);
			}
			parentValue = p;
			if (p != null) {
				p.children.Add(this);
			}
			if (worldPositionStays) {
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				m_LocalRotation = Quaternion.Euler(0, 0, rot - (p != null ? p.rotation.z : 0));
				position = pos;
			}
			Engine.ActiveChanged(go, was);
		}

		static float Div(float a, float b)
		{
			return Math.Abs(b) < 1e-6f ? a : a / b;
		}

		public Vector3 localPosition {
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Vector3 localScale {
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Quaternion localRotation {
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 lossyScale {
			get {
				Vector3 s = m_LocalScale;
				if (parentValue != null) {
					Vector3 ps = parentValue.lossyScale;
					s = new Vector3(s.x * ps.x, s.y * ps.y, s.z * ps.z);
				}
				return s;
			}
		}

		public Quaternion rotation {
			get { return parentValue == null ? m_LocalRotation : parentValue.rotation * m_LocalRotation; }
			set { m_LocalRotation = Quaternion.Euler(0, 0, value.z - (parentValue == null ? 0 : parentValue.rotation.z)); }
		}

		public Vector3 position {
			get { return parentValue == null ? m_LocalPosition : parentValue.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = m_LocalRotation * new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z) + m_LocalPosition;
			return parentValue == null ? local : parentValue.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentValue != null) {
				p = parentValue.InverseTransformPoint(p);
			}
			Vector3 d = Quaternion.Euler(0, 0, -m_LocalRotation.z) * (p - m_LocalPosition);
			return new Vector3(Div(d.x, m_LocalScale.x), Div(d.y, m_LocalScale.y), Div(d.z, m_LocalScale.z));
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void SetSiblingIndex(int index)
		{
			// A root object keeps its place here; Unity reorders it among the scene's root
			// objects.
			if (parentValue == null) {
				return;
			}
			List<Transform> list = parentValue.children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}
	}

	public sealed class RectTransform : Transform
	{
		[SerializeField]
		Vector2 m_SizeDelta;

		public Vector2 sizeDelta {
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		/// <summary>Anchors sit at the parent's centre, so this is the local position.</summary>
		public Vector2 anchoredPosition {
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Rect rect {
			// The pivot is taken as the centre and sizeDelta as the full size; in Unity, rect also
			// depends on the pivot and on how far apart the anchors are.
			get { return new Rect(-m_SizeDelta.x / 2f, -m_SizeDelta.y / 2f, m_SizeDelta.x, m_SizeDelta.y); }
		}
	}
}
