// Stand-in for the engine's UI and event types (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems): buttons, toggles and sliders fire their events; images and texts keep
// what is set; a scroll rect takes the host's drags.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>Listeners kept by target and method name, as an asset wires them; copies follow Instantiate.</summary>
	public abstract class UnityEventBase
	{
		readonly List<KeyValuePair<Object, string>> persistent = new List<KeyValuePair<Object, string>>();

		/// <summary>Host: wires the event to target's public method of that name.</summary>
		public void AddPersistentListener(Object target, string method)
		{
			persistent.Add(new KeyValuePair<Object, string>(target, method));
		}

		internal UnityEventBase CopyFor(Dictionary<Object, Object> map)
		{
			UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
			foreach (KeyValuePair<Object, string> p in persistent) {
				Object target;
				if (!map.TryGetValue(p.Key, out target)) {
					target = p.Key;
				}
				copy.persistent.Add(new KeyValuePair<Object, string>(target, p.Value));
			}
			return copy;
		}

		protected void InvokePersistent(object[] args)
		{
			foreach (KeyValuePair<Object, string> p in persistent.ToArray()) {
				if (!p.Key) {
					continue;
				}
				MethodInfo m = p.Key.GetType().GetMethod(p.Value, BindingFlags.Instance | BindingFlags.Public, null, Array.ConvertAll(args, a => a.GetType()), null);
				object[] pass = args;
				if (m == null) {
					m = p.Key.GetType().GetMethod(p.Value, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
					pass = null;
				}
				if (m == null) {
					throw new MissingMethodException(p.Key.GetType().Name, p.Value);
				}
				try {
					m.Invoke(p.Key, pass);
				}
				catch (TargetInvocationException e) {
					Engine.Error(e.InnerException);
				}
			}
		}
	}

	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }

		public void RemoveListener(UnityAction call) { listeners.Remove(call); }

		public void Invoke()
		{
			InvokePersistent(new object[0]);
			foreach (UnityAction a in listeners.ToArray()) {
				a();
			}
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

		public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }

		public void Invoke(T0 arg0)
		{
			InvokePersistent(new object[] { arg0 });
			foreach (UnityAction<T0> a in listeners.ToArray()) {
				a(arg0);
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position;
		public Vector2 delta;
	}

	public class UIBehaviour : MonoBehaviour
	{
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : UIBehaviour
	{
		[SerializeField]
		Color m_Color = Color.white;

		public Color color {
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Text : Graphic
	{
		[SerializeField]
		string m_Text = string.Empty;

		public string text {
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}
	}

	/// <summary>Clickable when interactable, enabled and no CanvasGroup above it is non-interactable.</summary>
	public class Selectable : UIBehaviour
	{
		public bool interactable = true;

		internal bool Interactable()
		{
			if (!interactable) {
				return false;
			}
			for (Transform t = transform; t != null; t = t.parent) {
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g != null && !g.interactable) {
					return false;
				}
			}
			return true;
		}

		internal virtual void Click()
		{
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		internal override void Click()
		{
			onClick.Invoke();
		}
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField]
		bool m_IsOn;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn {
			get { return m_IsOn; }
			set {
				if (value == m_IsOn) {
					return;
				}
				m_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}

		internal override void Click()
		{
			isOn = !isOn;
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float>
		{
		}

		public float minValue;
		public float maxValue = 1f;
		public RectTransform handleRect;
		public SliderEvent onValueChanged = new SliderEvent();

		[SerializeField]
		float m_Value;

		/// <summary>Clamped to minValue..maxValue; the handle slides along the slider's width.</summary>
		public float value {
			get { return m_Value; }
			set {
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (v == m_Value) {
					return;
				}
				m_Value = v;
				if (handleRect) {
					RectTransform rt = transform as RectTransform;
					float width = rt ? rt.sizeDelta.x : 0f;
					float t = maxValue > minValue ? (v - minValue) / (maxValue - minValue) : 0f;
					// The handle is moved by localPosition across the slider's sizeDelta width,
					// from -width/2 at minValue to +width/2 at maxValue (width 200, range 0..10,
					// value 5 gives t 0.5 and x 0), while Unity's Slider places it by setting the
					// handle's anchors.
					handleRect.localPosition = new Vector3((t - 0.5f) * width, handleRect.localPosition.y, 0);
				}
				onValueChanged.Invoke(v);
			}
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
		}

		/// <summary>Moves the content with the pointer.</summary>
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (content) {
				// Only the horizontal drag moves the content, with no limits, inertia or
				// elasticity, unlike Unity's ScrollRect, which honours its horizontal, vertical
				// and movement-type settings.
				content.anchoredPosition = content.anchoredPosition + new Vector2(eventData.delta.x, 0);
			}
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
		}
	}
}
