using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
	/// <summary>Small builders for the scenes and prefabs: what a scene file or prefab asset would hold.</summary>
	public static class Kit
	{
		/// <summary>A plain object under parent (or at the root), at local x, y.</summary>
		public static GameObject Obj(string name, Transform parent, float x, float y, params Type[] components)
		{
			GameObject g = new GameObject(name, components);
			if (parent) {
				g.transform.SetParent(parent, false);
			}
			g.transform.localPosition = new Vector3(x, y, 0);
			return g;
		}

		/// <summary>A UI object with a RectTransform of w by h, centred at local x, y.</summary>
		public static GameObject Ui(string name, Transform parent, float x, float y, float w, float h, params Type[] components)
		{
			Type[] all = new Type[components.Length + 1];
			all[0] = typeof(RectTransform);
			components.CopyTo(all, 1);
			GameObject g = Obj(name, parent, x, y, all);
			((RectTransform)g.transform).sizeDelta = new Vector2(w, h);
			return g;
		}

		public static RuntimeAnimatorController Controller()
		{
			return new RuntimeAnimatorController();
		}

		public static Animator Animate(GameObject g, RuntimeAnimatorController controller = null)
		{
			Animator a = g.AddComponent<Animator>();
			a.runtimeAnimatorController = controller;
			return a;
		}

		/// <summary>A blank placeholder clip named after the path's last part.</summary>
		public static AudioClip Clip(string path)
		{
			return Resources.Load<AudioClip>("Sounds/" + path);
		}

		/// <summary>An AudioSource and a SoundPlayer with one entry a name; clips are named owner-name.</summary>
		public static SoundPlayer Sounds(GameObject g, string owner, params string[] names)
		{
			if (g.GetComponent<AudioSource>() == null) {
				g.AddComponent<AudioSource>();
			}
			SoundPlayer player = g.AddComponent<SoundPlayer>();
			foreach (string n in names) {
				SoundEntry e = new SoundEntry();
				e.name = n;
				e.clip = Clip(owner + "-" + n);
				player.sounds.Add(e);
			}
			return player;
		}

		public static void Wire(UnityEventBase e, UnityEngine.Object target, string method)
		{
			e.AddPersistentListener(target, method);
		}

		/// <summary>A button whose click calls target's public method of that name.</summary>
		public static Button Button(string name, Transform parent, float x, float y, UnityEngine.Object target, string method)
		{
			GameObject g = Ui(name, parent, x, y, 200, 80, typeof(Image), typeof(Button));
			Button b = g.GetComponent<Button>();
			if (target) {
				Wire(b.onClick, target, method);
			}
			return b;
		}

		public static Text Label(string name, Transform parent, float x, float y, string text = "")
		{
			Text t = Ui(name, parent, x, y, 400, 60, typeof(Text)).GetComponent<Text>();
			t.text = text;
			return t;
		}
	}
}
