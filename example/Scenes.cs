using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>The build's scenes by index; tablet copies sit five after their phone scene.</summary>
	public static partial class Scenes
	{
		public static void Register()
		{
			Engine.RegisterScene(0, "Menu", () => Menu(false));
			Engine.RegisterScene(1, "Game", () => Game(false));
			Engine.RegisterScene(2, "Options", () => Options(false));
			Engine.RegisterScene(3, "Levels", () => Levels(false));
			Engine.RegisterScene(4, "About", () => About(false));
			Engine.RegisterScene(5, "TabletMenu", () => Menu(true));
			Engine.RegisterScene(6, "TabletGame", () => Game(true));
			Engine.RegisterScene(7, "TabletOptions", () => Options(true));
			Engine.RegisterScene(8, "TabletLevels", () => Levels(true));
			Engine.RegisterScene(9, "TabletAbout", () => About(true));
			Engine.RegisterScene(10, "Test", Test);
		}

		/// <summary>
		/// What every scene holds: the camera with SceneController, "Canvas" (returned) and the Loader
		/// with the GameManager prefab.
		/// </summary>
		public static Transform Common()
		{
			GameObject cam = Kit.Obj("Main Camera", null, 0, 0, typeof(Camera), typeof(SceneController));
			cam.GetComponent<SceneController>().FadeOverlayPrefab = Engine.Prefab("FadeOverlay");
			GameObject canvas = Kit.Ui("Canvas", null, 0, 0, Screen.width, Screen.height);
			GameObject loader = Kit.Obj("Loader", null, 0, 0, typeof(Loader));
			loader.GetComponent<Loader>().gameManager = Engine.Prefab("GameManager");
			return canvas.transform;
		}
	}

	public static partial class Prefabs
	{
		public static void Register()
		{
			Engine.RegisterPrefab("FadeOverlay", () => Kit.Ui("FadeOverlay", null, 0, 0, Screen.width, Screen.height, typeof(Image)));
			Engine.RegisterPrefab("GameManager", GameManagerPrefab);
			RegisterMenu();
			RegisterGame();
			RegisterPieces();
		}

		/// <summary>GameManager with the menu song, the mixer and one song per stage map.</summary>
		static GameObject GameManagerPrefab()
		{
			GameObject g = Kit.Obj("GameManager", null, 0, 0, typeof(AudioSource), typeof(GameManager));
			AudioSource music = g.GetComponent<AudioSource>();
			music.clip = Resources.Load<AudioClip>("Music/menu");
			music.loop = true;
			GameManager gm = g.GetComponent<GameManager>();
			gm.masterMixer = new UnityEngine.Audio.AudioMixer();
			gm.aethyrSingleSound = Kit.Clip("aethyr-single");
			gm.aethyrTripleSound = Kit.Clip("aethyr-triple");
			gm.stageClips = new LevelMusic[4];
			for (int i = 0; i < 4; i++) {
				gm.stageClips[i].name = "stage" + (i + 1);
				gm.stageClips[i].song = "Assets/Resources/Music/stage" + (i + 1) + ".ogg";
			}
			return g;
		}
	}
}
