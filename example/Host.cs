/*
 * Drives the engine from typed commands and reports the screen as text. The constructor resets the
 * engine, sets a portrait screen size and orientation, registers prefabs before scenes, loads
 * scene 0 and runs one frame. Do splits a command into words, turns it into input or frames, and
 * then returns Screen. Screen gathers the board and menu descriptions, the shown panels and the
 * texts, and drains the sounds and log collected since the last call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The host program's part: registers scenes 0-10 and the prefabs, loads scene 0, runs frames,
	/// carries out typed commands and describes the screen.
	/// </summary>
	public class Host
	{
		public Host(bool tablet = false, bool landscape = false)
		{
			Engine.Reset();
			if (tablet) {
				// These are portrait pixel sizes. The layout code reads Screen.width and
				// Screen.height, so they must be set before any scene builds.
				UnityEngine.Screen.HostSetSize(1536, 2048);
			}
			else {
				UnityEngine.Screen.HostSetSize(1080, 1920);
			}
			Input.deviceOrientation = landscape ? DeviceOrientation.LandscapeLeft : DeviceOrientation.Portrait;
			Prefabs.Register();
			Scenes.Register();
			Engine.LoadScene(0);
			Engine.Frame();
		}

		/// <summary>Carries out one command and returns the screen after it.</summary>
		public string Do(string command)
		{
			// A null separator splits on whitespace and empty entries are dropped, so "click
			// PlayButton" gives two words. A blank command only returns the screen.
			string[] w = command.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) {
				return Screen();
			}
			switch (w[0]) {
			// Press and release each get a frame, so the target sees the press in one frame and
			// the release in the next.
			case "click":
			case "toggle":
				Press(w);
				Engine.Frame();
				Input.HostRelease();
				Engine.Frame();
				break;
			case "press":
				Press(w);
				Engine.Frame();
				break;
			case "release":
				Input.HostRelease();
				Engine.Frame();
				break;
			case "slide":
				// The slider value is set directly, then one frame runs.
				Find(w[1]).GetComponent<Slider>().value = Num(w[2]);
				Engine.Frame();
				break;
			case "drag":
				Drag(Find(w[1]).GetComponent<ScrollRect>(), Num(w[2]));
				break;
			case "key":
				// Without a duration the key is held for one frame step.
				Key(w[1], w.Length > 2 ? Num(w[2]) : Engine.FrameStep);
				break;
			case "wait":
				Engine.Run(Num(w[1]));
				break;
			case "orientation":
				Input.deviceOrientation = w[1] == "landscape" ? DeviceOrientation.LandscapeLeft : DeviceOrientation.Portrait;
				Engine.Frame();
				break;
			case "scene":
				UnityEngine.SceneManagement.SceneManager.LoadScene(int.Parse(w[1], CultureInfo.InvariantCulture));
				Engine.Frame();
				Engine.Frame();
				break;
			default:
				throw new ArgumentException("Unknown command: " + command + " (click, press, release, slide, toggle, drag, key, wait, orientation, scene, quit)");
			}
			return Screen();
		}

		/// <summary>
		/// Parsed with the invariant culture, so "0.5" parses the same under any locale.
		/// </summary>
		static float Num(string s)
		{
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// An active object of that name, or whose name starts with it; NAME#N picks the Nth of them.
		/// </summary>
		public static GameObject Find(string name)
		{
			int nth = 1;
			int hash = name.LastIndexOf('#');
			// "LevelButton#2" picks the second match. Because hash must be above 0, a leading '#'
			// stays part of the name. Text after '#' that is not a number leaves nth at 0, and the
			// lookup below throws.
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth)) {
				name = name.Substring(0, hash);
			}
			List<GameObject> exact = new List<GameObject>();
			List<GameObject> prefix = new List<GameObject>();
			foreach (GameObject g in Engine.Objects) {
				if (!g.activeInHierarchy) {
					continue;
				}
				if (g.name == name) {
					exact.Add(g);
				}
				else if (g.name.StartsWith(name, StringComparison.Ordinal)) {
					prefix.Add(g);
				}
			}
			// Exact names win over prefixes: "Nixie" with no exact match yields Nixie0 to Nixie3
			// in Engine.Objects order.
			List<GameObject> found = exact.Count > 0 ? exact : prefix;
			if (nth < 1 || nth > found.Count) {
				throw new ArgumentException("Nothing named " + name + " is on the screen");
			}
			return found[nth - 1];
		}

		static void Press(string[] w)
		{
			GameObject target = Find(w[1]);
			Vector2 at = target.transform.position;
			// Offsets apply only when both x and y are given.
			if (w.Length > 3) {
				at += new Vector2(Num(w[2]), Num(w[3]));
			}
			Input.HostPress(at, target);
		}

		static void Drag(ScrollRect scroll, float dx)
		{
			// One drag of dx is split into five deltas, each followed by a frame. For example, dx
			// -500 sends -100 five times, then an end event with zero delta.
			PointerEventData e = new PointerEventData();
			scroll.OnBeginDrag(e);
			const int steps = 5;
			for (int i = 0; i < steps; i++) {
				e.delta = new Vector2(dx / steps, 0);
				scroll.OnDrag(e);
				Engine.Frame();
			}
			e.delta = Vector2.zero;
			scroll.OnEndDrag(e);
			Engine.Frame();
		}

		static void Key(string name, float seconds)
		{
			// Left and right also hold the Horizontal axis at -1 or +1 for the same time, then
			// reset it to 0.
			string axis = name == "left" || name == "right" ? "Horizontal" : null;
			if (axis != null) {
				Input.HostAxis(axis, name == "left" ? -1f : 1f);
			}
			Input.HostKey(name, true);
			Engine.Run(seconds);
			Input.HostKey(name, false);
			if (axis != null) {
				Input.HostAxis(axis, 0f);
			}
			Engine.Frame();
		}

		/// <summary>What the screen shows now, then the sounds and log lines since the last look.</summary>
		public string Screen()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("== " + Engine.ActiveSceneName + " (scene " + Engine.ActiveSceneIndex + ") ==");
			Board.Describe(sb);
			MenuScreen.Describe(sb);
			// Lists the canvas's direct children that are themselves active.
			GameObject canvas = GameObject.Find("Canvas");
			if (canvas) {
				List<string> panels = new List<string>();
				foreach (Transform t in canvas.transform) {
					if (t.gameObject.activeSelf) {
						panels.Add(t.gameObject.name);
					}
				}
				sb.AppendLine("shown: " + string.Join(", ", panels));
			}
			foreach (GameObject g in Engine.Objects) {
				if (!g.activeInHierarchy) {
					continue;
				}
				Text text = g.GetComponent<Text>();
				// Only enabled, non-empty texts are listed; line breaks show as " | ".
				if (text != null && text.enabled && text.text.Length > 0) {
					sb.AppendLine(g.name + ": " + text.text.Replace("\n", " | "));
				}
				TextMesh mesh = g.GetComponent<TextMesh>();
				if (mesh != null && mesh.text.Length > 0) {
					sb.AppendLine(g.name + ": " + mesh.text);
				}
			}
			if (Engine.Sounds.Count > 0) {
				sb.AppendLine("sounds: " + string.Join(", ", Engine.Sounds));
				// Sounds are cleared after listing, so each call reports only those since the
				// previous one; the log below is drained the same way.
				Engine.Sounds.Clear();
			}
			foreach (string line in Engine.Log) {
				sb.AppendLine("log: " + line);
			}
			Engine.Log.Clear();
			return sb.ToString().TrimEnd();
		}
	}
}
