// Stand-in for the engine's Time, Input, Screen, Camera, Debug and Application: a simulated clock,
// input the host program sets frame by frame, and a screen whose shape and device orientation the
// host chooses.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Reset()
		{
			timeScale = 1f;
			deltaTime = 0;
			unscaledDeltaTime = 0;
			time = 0;
			realtimeSinceStartup = 0;
		}

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			time += deltaTime;
			realtimeSinceStartup += step;
		}
	}

	public enum DeviceOrientation
	{
		Unknown,
		Portrait,
		PortraitUpsideDown,
		LandscapeLeft,
		LandscapeRight,
		FaceUp,
		FaceDown
	}

	public enum ScreenOrientation
	{
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		Landscape = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	public static class Input
	{
		static bool down, held, up;
		static GameObject pressTarget, releaseTarget;
		static readonly Dictionary<string, bool> keys = new Dictionary<string, bool>();
		static readonly HashSet<string> keysDown = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 mousePosition;
		public static DeviceOrientation deviceOrientation = DeviceOrientation.Portrait;

		/// <summary>
		/// Only button 0 is simulated; any other button always reads false.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }

		public static bool GetMouseButton(int button) { return button == 0 && held; }

		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

		/// <summary>"Fire1" is the held mouse button.</summary>
		public static bool GetButton(string name) { return name == "Fire1" ? held : GetKey(name); }

		public static bool GetKey(string name)
		{
			bool v;
			// An unknown key name reads false here, whereas Unity throws an ArgumentException.
			return keys.TryGetValue(name, out v) && v;
		}

		/// <summary>True only in the frame the key went down.</summary>
		public static bool GetKeyDown(string name) { return keysDown.Contains(name); }

		public static float GetAxis(string name)
		{
			float v;
			// An axis that was never set reads 0 here, whereas Unity throws for an axis not set up
			// in its input settings.
			return axes.TryGetValue(name, out v) ? v : 0f;
		}

		internal static void Reset()
		{
			down = held = up = false;
			pressTarget = releaseTarget = null;
			keys.Clear();
			keysDown.Clear();
			axes.Clear();
			mousePosition = Vector3.zero;
			deviceOrientation = DeviceOrientation.Portrait;
		}

		/// <summary>Host: presses the button at a screen point over target (which may be null) next frame.</summary>
		public static void HostPress(Vector2 position, GameObject target)
		{
			mousePosition = position;
			down = true;
			held = true;
			pressTarget = target;
		}

		/// <summary>Host: releases the button next frame; the pressed object gets OnMouseUp and its click.</summary>
		public static void HostRelease()
		{
			if (!held) {
				return;
			}
			held = false;
			up = true;
			releaseTarget = pressTarget;
			pressTarget = null;
		}

		public static void HostKey(string name, bool value)
		{
			if (value && !GetKey(name)) {
				keysDown.Add(name);
			}
			keys[name] = value;
		}

		public static void HostAxis(string name, float value) { axes[name] = value; }

		internal static void Dispatch()
		{
			if (down && pressTarget) {
				pressTarget.SendMessage("OnMouseDown");
			}
			if (up && releaseTarget) {
				GameObject target = releaseTarget;
				target.SendMessage("OnMouseUp");
				if (target.activeInHierarchy) {
					foreach (Component c in target.components.ToArray()) {
						UI.Selectable s = c as UI.Selectable;
						if (s != null && s.isActiveAndEnabled && s.Interactable()) {
							s.Click();
						}
					}
				}
			}
		}

		internal static void EndFrame()
		{
			down = false;
			keysDown.Clear();
			if (up) {
				up = false;
				releaseTarget = null;
			}
		}
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1080;
		public static int height { get; private set; } = 1920;

		public static bool autorotateToPortrait = true;
		public static bool autorotateToPortraitUpsideDown = true;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;

		static ScreenOrientation requested = ScreenOrientation.AutoRotation;

		/// <summary>Reading gives the device's orientation while AutoRotation is set.</summary>
		public static ScreenOrientation orientation {
			get {
				if (requested != ScreenOrientation.AutoRotation) {
					return requested;
				}
				// The autorotateTo flags are not consulted, so a disallowed device orientation is
				// still reported, unlike Unity's auto-rotation.
				switch (Input.deviceOrientation) {
				case DeviceOrientation.PortraitUpsideDown:
					return ScreenOrientation.PortraitUpsideDown;
				case DeviceOrientation.LandscapeLeft:
					return ScreenOrientation.LandscapeLeft;
				case DeviceOrientation.LandscapeRight:
					return ScreenOrientation.LandscapeRight;
				default:
					return ScreenOrientation.Portrait;
				}
			}
			set { requested = value; }
		}

		public static void HostSetSize(int w, int h)
		{
			width = w;
			height = h;
		}
	}

	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		/// <summary>The first active camera.</summary>
		public static Camera main {
			get {
				// No tag is checked: Unity returns the first enabled camera tagged MainCamera,
				// while here any active camera counts, in Engine.LiveObjects order.
				foreach (GameObject g in Engine.LiveObjects) {
					Camera c = g.GetComponent<Camera>();
					if (c != null && c.isActiveAndEnabled) {
						return c;
					}
				}
				return null;
			}
		}

		/// <summary>Screen points are world units here (an overlay with no projection).</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			return new Vector3(p.x, p.y, 0);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Log.Add(message == null ? "Null" : message.ToString());
		}
	}

	public static class Application
	{
		/// <summary>The environment variable that points persistentDataPath at another folder.</summary>
		public const string DataPathVariable = "GAME_DATA_PATH";

		public static string persistentDataPath {
			get {
				string dir = Environment.GetEnvironmentVariable(DataPathVariable);
				if (string.IsNullOrEmpty(dir)) {
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-data");
				}
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static void OpenURL(string url)
		{
			// Only logs the address; nothing is opened.
			Debug.Log("OpenURL " + url);
		}
	}
}
