// Stand-in for the engine's object model: Object (fake null once destroyed, Instantiate, Destroy,
// DontDestroyOnLoad), ScriptableObject and the inspector attributes the scripts carry.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Truth and equality rest on reference identity and a destroyed flag; a component's name is
	/// its GameObject's.
	/// </summary>
	public class Object
	{
		string objectName = string.Empty;
		internal bool destroyed;

		public string name {
			get {
				Component c = this as Component;
				return c != null && c.go != null ? c.go.name : objectName;
			}
			set {
				Component c = this as Component;
				if (c != null && c.go != null) {
					c.go.name = value;
				}
				else {
					objectName = value;
				}
			}
		}

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a;
			bool bNull = !b;
			if (aNull || bNull) {
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			return o == this || (other == null && !this);
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			// Gives the short type name, where Unity shows the full one, such as
			// UnityEngine.GameObject.
			return name + " (" + GetType().Name + ")";
		}

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			Engine.Destroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) {
				go = ((Component)target).gameObject;
			}
			if (go != null) {
				go.transform.root.gameObject.persistent = true;
			}
		}

		/// <summary>
		/// Copies a GameObject (or a component's GameObject) with its children; the copy wakes at once.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Engine.Instantiate(original);
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new()
		{
			// Only runs the constructor; Unity's CreateInstance also calls Awake and OnEnable.
			return new T();
		}
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public abstract class PropertyAttribute : Attribute
	{
	}

	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
		public int order { get; set; }
	}
}

namespace UnityEngine.Assertions
{
	/// <summary>The scripts import this namespace but call none of its members.</summary>
	public static class Assert
	{
	}
}
