// Stand-in for the engine's audio, rendering, particle, collider and text components. Nothing is
// drawn or heard: each keeps the state the scripts set and read back; an AudioSource records each
// clip it starts for the host's screen and plays for the clip's length (1 s placeholder clips).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A blank placeholder for missing art.</summary>
	public sealed class Sprite : Object
	{
	}

	/// <summary>A blank placeholder for missing art.</summary>
	public sealed class Texture2D : Object
	{
	}

	/// <summary>A silent placeholder clip one second long.</summary>
	public sealed class AudioClip : Object
	{
		public float length = 1f;
		public int frequency = 44100;
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		float position;
		float oneShot;
		bool playing;
		bool paused;

		public bool isPlaying { get { return (playing && !paused) || oneShot > 0f; } }

		public float time {
			get { return position; }
			set { position = value; }
		}

		public int timeSamples {
			get { return clip ? (int)(position * clip.frequency) : 0; }
			set { position = clip ? (float)value / clip.frequency : 0f; }
		}

		public void Play()
		{
			if (!clip) {
				return;
			}
			// Play on a source that is already playing keeps its position and records no new
			// sound, whereas Unity restarts the clip.
			if (!playing || paused) {
				Engine.Sounds.Add(clip.name);
			}
			playing = true;
			paused = false;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			oneShot = 0f;
			position = 0f;
		}

		public void Pause()
		{
			if (playing) {
				paused = true;
			}
		}

		public void UnPause()
		{
			paused = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		/// <summary>
		/// volumeScale is ignored here; Unity scales the one-shot's loudness by it.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip) {
				Engine.Sounds.Add(clip.name);
				oneShot = Math.Max(oneShot, clip.length);
			}
		}

		internal void Tick(float dt)
		{
			if (oneShot > 0f) {
				oneShot -= dt;
			}
			if (!playing || paused || !clip) {
				return;
			}
			position += dt;
			if (position >= clip.length) {
				if (loop) {
					position -= clip.length;
				}
				else {
					playing = false;
					position = 0f;
				}
			}
		}
	}

	public sealed class Material : Object
	{
		public Color color = Color.white;
		readonly Dictionary<string, List<float>> floatArrays = new Dictionary<string, List<float>>();

		public void SetFloatArray(string name, List<float> values)
		{
			floatArrays[name] = new List<float>(values);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		Material instance;

		/// <summary>This renderer's own material, made on first use.</summary>
		public Material material {
			get {
				if (instance == null) {
					instance = new Material();
					instance.name = name + " (Instance)";
				}
				return instance;
			}
			set { instance = value; }
		}

		public Material[] materials { get { return new[] { material }; } }

		/// <summary>A unit square at the object's position, scaled with it.</summary>
		public Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), 0));
			}
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public Vector2 size = Vector2.one;
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}

	public sealed class TextMesh : Component
	{
		public string text = string.Empty;
	}

	public sealed class ParticleSystem : Component
	{
		public bool playOnAwake = true;
		public float duration = 1f;
		public bool loop;
		[SerializeField]
		float startLifetime = 5f;
		[SerializeField]
		float startSize = 1f;
		[SerializeField]
		float velocityLimit = 1f;
		float age;
		bool playing;

		public struct MinMaxCurve
		{
			public float constant;

			public MinMaxCurve(float constant) { this.constant = constant; }

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct MainModule
		{
			readonly ParticleSystem system;

			internal MainModule(ParticleSystem system) { this.system = system; }

			public MinMaxCurve startLifetime {
				get { return system.startLifetime; }
				set { system.startLifetime = value.constant; }
			}

			public MinMaxCurve startSize {
				get { return system.startSize; }
				set { system.startSize = value.constant; }
			}
		}

		public struct LimitVelocityOverLifetimeModule
		{
			readonly ParticleSystem system;

			internal LimitVelocityOverLifetimeModule(ParticleSystem system) { this.system = system; }

			public MinMaxCurve limit {
				get { return system.velocityLimit; }
				set { system.velocityLimit = value.constant; }
			}
		}

		public MainModule main { get { return new MainModule(this); } }

		public LimitVelocityOverLifetimeModule limitVelocityOverLifetime { get { return new LimitVelocityOverLifetimeModule(this); } }

		public bool isPlaying { get { return playing; } }

		public bool isPaused { get; private set; }

		/// <summary>True while playing: until duration and the particles' lifetime have passed, unless it loops.</summary>
		public bool IsAlive()
		{
			return playing;
		}

		internal override void EngineEnable()
		{
			if (playOnAwake) {
				Play();
			}
		}

		public void Play()
		{
			if (!playing) {
				age = 0f;
			}
			playing = true;
			isPaused = false;
		}

		public void Pause()
		{
			isPaused = true;
		}

		/// <summary>
		/// Stopping ends the system at once, so IsAlive turns false immediately; Unity's Stop by
		/// default only stops emitting, and the system stays alive until its particles die.
		/// </summary>
		public void Stop()
		{
			playing = false;
			isPaused = false;
		}

		internal void Tick(float dt)
		{
			if (!playing || isPaused) {
				return;
			}
			age += dt;
			if (!loop && age >= duration + startLifetime) {
				playing = false;
			}
		}
	}

	public class Collider2D : Component
	{
		public bool enabled = true;
		public Vector2 offset;
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		public bool OverlapPoint(Vector2 point)
		{
			Vector2 centre = (Vector2)transform.position + offset;
			// Only the x scale scales the radius here; Unity uses the larger of the x and y
			// scales.
			return (point - centre).magnitude <= radius * Math.Abs(transform.lossyScale.x);
		}
	}

	public sealed class CanvasGroup : Component
	{
		public bool interactable = true;
		public float alpha = 1f;
	}

	public static class RectTransformUtility
	{
		/// <summary>A rectangle's screen area is its world position plus or minus half its size.</summary>
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
		{
			if (rect == null) {
				return false;
			}
			Vector2 local;
			ScreenPointToLocalPointInRectangle(rect, screenPoint, null, out local);
			return rect.rect.Contains(local);
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			// cam is ignored and the point is only shifted by the rect's world position, with no
			// rotation, scale or camera projection as in Unity.
			localPoint = screenPoint - (Vector2)rect.position;
			return true;
		}
	}
}
