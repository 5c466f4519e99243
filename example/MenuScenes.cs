/*
 * Builds the menu-side scenes (main menu, options, level select, about and a test scene) and the
 * level button prefab with Kit, and describes their state for Host.Screen. OptionsPanel and
 * AboutPanel are internal so the game scene can reuse them as overlays under other names. DialClip
 * turns the test dial from the Animator's Rate. MenuScreen walks every active object once and
 * writes a line for each recognised component, with Middle and Volume computing the less obvious
 * values.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>The menu scenes: main menu, options, level select, about and the test scene.</summary>
	public static partial class Scenes
	{
		/// <summary>MMLoopControl with its button panel, the logos, MainMenu with its panel, StartupRotator.</summary>
		static void Menu(bool tablet)
		{
			// Common supplies the canvas that the logos and panels go under; the loop and main
			// menu objects sit at the root.
			Transform canvas = Common();
			GameObject loop = Kit.Obj("MMLoop", null, 0, 0, typeof(MMLoopControl));
			// Play is given two seconds, with MM-Exit after it and the name OnLoadScene; MM-Exit
			// is held.
			Kit.Animate(loop, Kit.Controller().State("Play", 2f, "MM-Exit", "OnLoadScene").Hold("MM-Exit"));
			Kit.Sounds(loop, "menu", "slide", "button");
			MMLoopControl control = loop.GetComponent<MMLoopControl>();

			// Fixed coordinates centred on a 1080-wide screen; the drop shadow sits 10 px right of
			// and below the logo.
			Kit.Ui("logo", canvas, 540, 1500, 800, 300, typeof(Image));
			Kit.Ui("logo_dropshadow", canvas, 550, 1490, 800, 300, typeof(Image));
			GameObject panel = Kit.Ui("ButtonPanel", canvas, 540, 700, 600, 800);
			// The bool is named Visible with a capital V, and MenuScreen reads that exact name;
			// the pause menu's boxes use a lowercase visible.
			Kit.Animate(panel, Kit.Controller().Default("Hidden").Hold("Hidden").Hold("Shown")
				.Bool("Visible", true, "Shown").Bool("Visible", false, "Hidden"));
			control.buttonPanel = panel;
			// Each button calls the named MMLoopControl method.
			Kit.Button("PlayButton", panel.transform, 0, 300, control, "OnPlay");
			Kit.Button("LevelsButton", panel.transform, 0, 100, control, "OnLevel");
			Kit.Button("OptionsButton", panel.transform, 0, -100, control, "OnOptions");
			Kit.Button("AboutButton", panel.transform, 0, -300, control, "OnAbout");

			// A legacy Animation component, whose isPlaying MenuScreen reports as animated or
			// still.
			GameObject title = Kit.Ui("TitlePanel", canvas, 540, 1200, 800, 200, typeof(Animation));
			GameObject main = Kit.Obj("MainMenu", null, 0, 0, typeof(MainMenu));
			Kit.Animate(main, Kit.Controller().Default("Intro").State("Intro", 1f, "Title", "StartPanelAnimation").Hold("Title"));
			main.GetComponent<MainMenu>().panel = title;

			// Covers the whole screen. landscape follows tablet, so a tablet asks to be turned
			// sideways and a phone upright; the icon and text start hidden.
			GameObject rotator = Kit.Ui("StartupRotator", canvas, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height, typeof(Image), typeof(StartupRotator));
			rotator.GetComponent<StartupRotator>().landscape = tablet;
			Kit.Ui("RotateIcon", rotator.transform, 0, 100, 200, 200, typeof(Image)).SetActive(false);
			Kit.Label("RotateText", rotator.transform, 0, -100, tablet ? "Turn the device sideways" : "Turn the device upright").gameObject.SetActive(false);
		}

		/// <summary>OptionsController: two sliders with their gears, the mode control, the resume button.</summary>
		static void Options(bool tablet)
		{
			// As its own scene, the panel is named Options and closes through ResumeButton.
			OptionsPanel(Common(), Screen.width / 2f, Screen.height / 2f, "Options", "ResumeButton");
		}

		/// <summary>The options panel, as its own scene or over the game (behind the pause menu).</summary>
		internal static GameObject OptionsPanel(Transform canvas, float x, float y, string name, string closeName)
		{
			GameObject g = Kit.Ui(name, canvas, x, y, 1000, 1600, typeof(AudioSource), typeof(OptionsController));
			g.GetComponent<AudioSource>().clip = Kit.Clip("options-sample");
			Kit.Sounds(g, "options", "mode", "buttonDown", "buttonUp");
			OptionsController o = g.GetComponent<OptionsController>();
			// The out parameters fill the controller's gear fields directly. Each slider is wired
			// after it is built, to OnMusicVolumeChanged or OnFxVolumeChanged.
			o.musicVolume = VolumeSlider("MusicSlider", g.transform, 400, out o.bottomGearMusic, out o.topGearMusic);
			Kit.Wire(o.musicVolume.onValueChanged, o, "OnMusicVolumeChanged");
			o.soundVolume = VolumeSlider("SoundSlider", g.transform, 100, out o.bottomGearFx, out o.topGearFx);
			Kit.Wire(o.soundVolume.onValueChanged, o, "OnFxVolumeChanged");
			// An Animator with no controller; MenuScreen reads its Mode integer as the picked
			// GameMode.
			GameObject mode = Kit.Ui("ModeControl", g.transform, 0, -250, 600, 120);
			Kit.Animate(mode);
			o.modeControl = (RectTransform)mode.transform;
			o.resume = Kit.Button(closeName, g.transform, 0, -600, o, "OnCloseClicked");
			return g;
		}

		/// <summary>A 0..1 slider with its handle at the value, and two gears just above the handle.</summary>
		static Slider VolumeSlider(string name, Transform parent, float y, out GameObject bottomGear, out GameObject topGear)
		{
			Slider s = Kit.Ui(name, parent, 0, y, 600, 60, typeof(Slider)).GetComponent<Slider>();
			// The slider is 600 wide at x 0, so the handle's x of -300 is its left end, value 0.
			s.handleRect = (RectTransform)Kit.Ui("Handle", s.transform, -300, 0, 60, 60, typeof(Image)).transform;
			// The gears are children of the panel, not of the slider. Both sit at the handle's
			// starting x, 80 and 150 px above the slider; MenuScreen reports the bottom gear's x
			// and turn.
			bottomGear = Kit.Ui(name + "GearBottom", parent, -300, y + 80, 80, 80, typeof(Image));
			topGear = Kit.Ui(name + "GearTop", parent, -300, y + 150, 60, 60, typeof(Image));
			return s;
		}

		/// <summary>StagePager with one stage scroller (two on the tablet) and the page buttons.</summary>
		static void Levels(bool tablet)
		{
			Transform canvas = Common();
			GameObject g = Kit.Ui("Levels", canvas, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height, typeof(StagePager));
			Kit.Sounds(g, "levels", "button");
			StagePager pager = g.GetComponent<StagePager>();
			// A phone has one scroller at y 0; a tablet has two, at +400 and -400.
			pager.scroller1 = Scroller("1", g.transform, tablet ? 400 : 0);
			if (tablet) {
				pager.scroller2 = Scroller("2", g.transform, -400);
			}
			pager.prevButton = Kit.Button("PrevButton", g.transform, -300, -800, pager, "PrevPage");
			pager.nextButton = Kit.Button("NextButton", g.transform, 300, -800, pager, "NextPage");
			Kit.Button("HomeButton", g.transform, 0, -900, pager, "Home");
		}

		/// <summary>
		/// A screen-wide panel holding the scroller, whose origin sits at the panel's left edge (screen x
		/// 0), as the scroller's snap measures buttons in screen x; the content holds the level buttons.
		/// </summary>
		static StageScroller Scroller(string n, Transform parent, float y)
		{
			// StageText is made first because the scroller finds it below as the panel's child 0.
			GameObject panel = Kit.Ui("StagePanel" + n, parent, 0, y, Screen.width, 600);
			Kit.Label("StageText" + n, panel.transform, 0, 250);
			Text aethyr = Kit.Label("UnlockAethyr" + n, panel.transform, -200, -250);
			// The same red and green as on the win screen.
			aethyr.color = new Color(0.8f, 0.1f, 0.1f);
			Text argo = Kit.Label("UnlockArgo" + n, panel.transform, 200, -250);
			argo.color = new Color(0.1f, 0.7f, 0.1f);
			// Worked for a width of 1080: Levels is centred at x 540, the panel at its centre, and
			// the scroller's -540 puts it at screen x 0.
			GameObject g = Kit.Ui("Scroller" + n, panel.transform, -Screen.width / 2f, 0, Screen.width, 420, typeof(ScrollRectNested), typeof(StageScroller));
			Kit.Sounds(g, "levels", "level");
			GameObject content = Kit.Ui("Content" + n, g.transform, 0, 0, Screen.width, 420);
			g.GetComponent<ScrollRectNested>().content = (RectTransform)content.transform;
			StageScroller s = g.GetComponent<StageScroller>();
			s.stageText = panel.transform.GetChild(0).GetComponent<Text>();
			s.unlockAethyr = aethyr;
			s.unlockArgo = argo;
			// The LevelButton prefab is registered by RegisterMenu.
			s.levelButtonPrefab = Engine.Prefab("LevelButton");
			return s;
		}

		/// <summary>AboutController: help and pieces pages, the toggles, close and the link.</summary>
		static void About(bool tablet)
		{
			AboutPanel(Common(), "HelpToggle", "CloseButton");
		}

		/// <summary>The about page, as its own scene or as an overlay in the game.</summary>
		internal static GameObject AboutPanel(Transform canvas, string helpToggleName, string closeName)
		{
			GameObject g = Kit.Ui("About", canvas, Screen.width / 2f, Screen.height / 2f, 1000, 1600, typeof(AboutController));
			AboutController a = g.GetComponent<AboutController>();
			// The help and pieces pages share one spot; pieces starts hidden, so help shows first.
			a.helpScroll = Kit.Ui("HelpScroll", g.transform, 0, 200, 900, 1000, typeof(ScrollRect));
			Kit.Label("HelpPage", a.helpScroll.transform, 0, 0, "Help: turn, walk, and travel in time to collect the aethyrs in order");
			a.pieceScroll = Kit.Ui("PieceScroll", g.transform, 0, 200, 900, 1000, typeof(ScrollRect));
			Kit.Label("PiecePage", a.pieceScroll.transform, 0, 0, "Pieces: blocks, push blocks, carts, pits, plates, traps, generators, trays, refuelers");
			a.pieceScroll.SetActive(false);
			Toggle help = Kit.Ui(helpToggleName, g.transform, -250, 750, 300, 80, typeof(Toggle)).GetComponent<Toggle>();
			// isOn is set before the listener is added, so this start value does not call
			// OnToggleHelp.
			help.isOn = true;
			Kit.Wire(help.onValueChanged, a, "OnToggleHelp");
			a.showHelpStart = Kit.Ui("StartupHelpToggle", g.transform, 250, 750, 300, 80, typeof(Toggle)).GetComponent<Toggle>();
			Kit.Wire(a.showHelpStart.onValueChanged, a, "OnToggleStartupHelp");
			Kit.Button(closeName, g.transform, 0, -700, a, "OnClose");
			Kit.Button("LinkButton", g.transform, 0, -550, a, "GotoVelvavo");
			return g;
		}

		/// <summary>The counter (testCounter) and the dial (ArrowController), which no game screen holds.</summary>
		static void Test()
		{
			Common();
			// The counter's Animator has no controller; MenuScreen reads its Count, Reverse and
			// speed.
			Kit.Animate(Kit.Obj("Counter", null, 540, 1300, typeof(testCounter)));
			GameObject dial = Kit.Obj("Dial", null, 540, 700, typeof(CircleCollider2D));
			dial.GetComponent<CircleCollider2D>().radius = 200;
			Kit.Animate(dial, Kit.Controller().Default("Rotate"));
			dial.AddComponent<ArrowController>();
			dial.AddComponent<DialClip>();
		}
	}

	/// <summary>
	/// Stands in for the dial's "Rotate" clip: one turn per LENGTH seconds, the state's speed set by the
	/// Animator's "Rate" parameter (the stand-in Animator moves no transforms).
	/// </summary>
	public class DialClip : MonoBehaviour
	{
		const float LENGTH = 10f;

		/// <summary>
		/// Turns by rate * 360 / LENGTH degrees a second. Rate 1 gives 36 degrees a second, or 0.6
		/// a frame at 60 frames a second. A negative Rate turns the other way, and 0 leaves the
		/// dial as it is.
		/// </summary>
		void OnAnimatorMove()
		{
			float rate = GetComponent<Animator>().GetFloat("Rate");
			if (rate != 0) {
				transform.rotation = Quaternion.Euler(0, 0, transform.rotation.eulerAngles.z + rate * 360f / LENGTH * Time.deltaTime);
			}
		}
	}

	public static partial class Prefabs
	{
		static void RegisterMenu()
		{
			Engine.RegisterPrefab("LevelButton", LevelButton);
		}

		/// <summary>LevelSelectButton with its label, three aethyr stars, high score, coin, lock, lights.</summary>
		static GameObject LevelButton()
		{
			GameObject g = Kit.Ui("LevelButton", null, 0, 0, 300, 400, typeof(Image), typeof(Button), typeof(LevelSelectButton));
			LevelSelectButton b = g.GetComponent<LevelSelectButton>();
			// A click on the button calls LevelSelectButton.OnClick.
			Kit.Wire(g.GetComponent<Button>().onClick, b, "OnClick");
			Transform t = g.transform;
			b.label = Kit.Label("Label", t, 0, 160);
			b.aethyrSlot = Kit.Ui("AethyrSlot", t, 0, 80, 280, 80, typeof(Image));
			b.aethyr1 = Kit.Ui("Aethyr1", t, -90, 80, 70, 70, typeof(Image));
			b.aethyr2 = Kit.Ui("Aethyr2", t, 0, 80, 70, 70, typeof(Image));
			b.aethyr3 = Kit.Ui("Aethyr3", t, 90, 80, 70, 70, typeof(Image));
			// Each star gets an Animator with no controller; MenuScreen counts its Collected bool.
			foreach (GameObject a in new[] { b.aethyr1, b.aethyr2, b.aethyr3 }) {
				Kit.Animate(a);
			}
			b.scoreSpace = Kit.Ui("ScoreSpace", t, 0, -150, 280, 60, typeof(Image));
			b.highScore = Kit.Label("HighScore", t, 0, -150);
			b.otisCoin = Kit.Ui("OtisCoin", t, 110, -80, 60, 60, typeof(Image));
			// The locked background covers the whole 300 by 400 button, and the lights frame it 10
			// px wider on each side.
			b.lockedBg = Kit.Ui("LockedBg", t, 0, 0, 300, 400, typeof(Image));
			b.lockedIcon = Kit.Ui("LockedIcon", t, 0, 0, 100, 100, typeof(Image));
			b.lights = Kit.Ui("Lights", t, 0, 0, 320, 420, typeof(Image));
			return g;
		}
	}

	/// <summary>What the menu scenes show beyond their texts: panel, volumes, mode, levels, pages, dials.</summary>
	public static class MenuScreen
	{
		public static void Describe(StringBuilder sb)
		{
			// Every active object is tested against every component below, so one object can add
			// several lines.
			foreach (GameObject g in Engine.Objects) {
				if (!g.activeInHierarchy) {
					continue;
				}
				MMLoopControl loop = g.GetComponent<MMLoopControl>();
				if (loop && loop.buttonPanel) {
					Animator a = g.GetComponent<Animator>();
					// The animation is named only when the loop is not in Idle; the logo's alpha
					// comes from the object named logo.
					sb.AppendLine("menu: buttons " + (loop.buttonPanel.GetComponent<Animator>().GetBool("Visible") ? "shown" : "hidden")
						+ (a.CurrentState == "Idle" ? string.Empty : ", animation " + a.CurrentState)
						+ string.Format(", logo alpha {0:0.00}", GameObject.Find("logo").GetComponent<Image>().color.a));
				}
				MainMenu title = g.GetComponent<MainMenu>();
				if (title && title.panel) {
					sb.AppendLine("title panel: " + (title.panel.GetComponent<Animation>().isPlaying ? "animated" : "still"));
				}
				OptionsController o = g.GetComponent<OptionsController>();
				// Needs all three references, which OptionsPanel sets.
				if (o && o.musicVolume && o.soundVolume && o.modeControl) {
					Volume(sb, "music", o.musicVolume, o.bottomGearMusic, "musicVol");
					Volume(sb, "sound", o.soundVolume, o.bottomGearFx, "soundVol");
					sb.AppendLine(string.Format("mode: picked {0}, saved {1}", (GameMode)o.modeControl.GetComponent<Animator>().GetInteger("Mode"), GamePrefs.mode()));
				}
				StagePager pager = g.GetComponent<StagePager>();
				if (pager) {
					sb.AppendLine("pages: previous " + (pager.prevButton.interactable ? "on" : "off") + ", next " + (pager.nextButton.interactable ? "on" : "off"));
				}
				StageScroller s = g.GetComponent<StageScroller>();
				if (s && s.stage) {
					sb.AppendLine(s.stage.name + ": " + s.stage.levels.Count + " levels, in the middle: level " + Middle(s));
				}
				LevelSelectButton b = g.GetComponent<LevelSelectButton>();
				if (b && b.level) {
					int stars = 0;
					foreach (GameObject star in new[] { b.aethyr1, b.aethyr2, b.aethyr3 }) {
						// Stars count the Collected bools, from 0 to 3.
						stars += star.GetComponent<Animator>().GetBool("Collected") ? 1 : 0;
					}
					// levelNumber counts from 0, so it prints one higher; a locked level shows
					// "locked" instead of its stars.
					sb.AppendLine("level " + (b.levelNumber + 1) + " " + b.level.name + ": " + (b.locked ? "locked" : stars + "/3 aethyrs")
						+ (b.otisCoin.activeSelf ? ", coin" : string.Empty) + (b.lights.activeSelf ? ", lights" : string.Empty));
				}
				AboutController about = g.GetComponent<AboutController>();
				if (about && about.helpScroll && about.showHelpStart) {
					sb.AppendLine("about: " + (about.helpScroll.activeSelf ? "help" : "pieces") + ", help at start " + (about.showHelpStart.isOn ? "on" : "off"));
				}
				testCounter counter = g.GetComponent<testCounter>();
				if (counter) {
					Animator a = g.GetComponent<Animator>();
					sb.AppendLine(string.Format("counter: Count {0}, Reverse {1}, speed {2:0.00}", a.GetInteger("Count"), a.GetBool("Reverse"), a.speed));
				}
				ArrowController dial = g.GetComponent<ArrowController>();
				if (dial) {
					sb.AppendLine(string.Format("dial: Rate {0:0.00}, angle {1:0.0}, clock {2:0.00}", g.GetComponent<Animator>().GetFloat("Rate"), g.transform.rotation.eulerAngles.z, dial.clock));
				}
				// Only a FadeOverlay with a parent is reported, by its image alpha.
				if (g.name.StartsWith("FadeOverlay") && g.transform.parent) {
					sb.AppendLine(string.Format("fade: {0:0.00}", g.GetComponent<Image>().color.a));
				}
			}
		}

		/// <summary>The level whose button sits where the scroller snaps one (as StageScroller reckons it).</summary>
		static int Middle(StageScroller s)
		{
			Transform content = s.GetComponent<ScrollRectNested>().content;
			// step is the spacing between the first two buttons, or 0 when there are fewer than
			// two.
			float step = content.childCount > 1 ? content.GetChild(1).localPosition.x - content.GetChild(0).localPosition.x : 0;
			// Worked: a 1080-wide panel with a step of 300 and padding.x of 0 gives a snap of
			// |1080 - 300| / 2 = 390.
			float snap = Mathf.Abs(((RectTransform)s.transform.parent).sizeDelta.x - step) / 2f - s.padding.x / 2f;
			int best = 0;
			for (int i = 1; i < content.childCount; i++) {
				// The button whose world x minus padding.x is nearest snap wins; a tie keeps the
				// lower index.
				if (Mathf.Abs(content.GetChild(i).position.x - s.padding.x - snap) < Mathf.Abs(content.GetChild(best).position.x - s.padding.x - snap)) {
					best = i;
				}
			}
			// The result is 1-based; with no buttons it is 1.
			return best + 1;
		}

		static void Volume(StringBuilder sb, string name, Slider slider, GameObject gear, string mixer)
		{
			float db;
			// musicVol and soundVol are mixer parameter names, read in decibels.
			GameManager.Timecrunch.masterMixer.GetFloat(mixer, out db);
			// The saved value is picked by the name "music"; any other name reads the sound
			// volume.
			float saved = name == "music" ? GamePrefs.MusicVolume() : GamePrefs.SoundVolume();
			sb.AppendLine(string.Format("{0}: slider {1:0.00}, saved {2:0.00}, mixer {3:0.0} dB, gear x {4:0} turned {5:0}", name, slider.value, saved, db, gear.transform.position.x, gear.transform.rotation.eulerAngles.z));
		}
	}
}
