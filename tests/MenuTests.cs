/*
 * Plays the menu, options, level select and about scenes, their tablet versions and test scene 10
 * through the example host, then checks animator parameters, component values, stored preferences,
 * save data and the screen text. Anim and Get look up a named object in the loaded scene and
 * return one of its components. Restart stands in for a second launch on the same storage, so the
 * tests can show that a setting survives it. Some tests use Fresh.Host; others write a save file
 * first and then build the Host themselves.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Host = Example.Host;

namespace Tests
{
	/// <summary>The main menu, options, level select, about and test scenes, played through the example.</summary>
	public class MenuTests
	{
		static Animator Anim(string name)
		{
			return Host.Find(name).GetComponent<Animator>();
		}

		static T Get<T>(string name)
		{
			return Host.Find(name).GetComponent<T>();
		}

		/// <summary>A new start on the same save and preferences, as a second run of the program.</summary>
		static Host Restart(bool tablet = false)
		{
			// The private volume fields and the save object are cleared so the restarted host
			// cannot reuse values left in memory by the previous run.
			foreach (string f in new[] { "mVol", "sVol" }) {
				typeof(GamePrefs).GetField(f, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, -1.0f);
			}
			SaveData.data = new PlayerData();
			return new Host(tablet);
		}

		[Fact]
		public void AClickShowsTheMenuPanelUntilItsTimeout()
		{
			Host host = Fresh.Host();
			Assert.False(Anim("ButtonPanel").GetBool("Visible"));
			Assert.Contains("sounds: menu-slide", host.Do("click logo") + host.Do("wait 1"));
			Assert.True(Anim("ButtonPanel").GetBool("Visible"));
			// Six seconds after the click, with no further input, the panel has hidden itself
			// again.
			host.Do("wait 5");
			Assert.False(Anim("ButtonPanel").GetBool("Visible"));

			// A click after a timeout starts a new idle time rather than hiding the panel at once.
			host.Do("click logo");
			host.Do("wait 1");
			Assert.Equal("Shown", Anim("ButtonPanel").CurrentState);
		}

		[Theory]
		[InlineData("OptionsButton", "Options (scene 2)", "ResumeButton")]
		[InlineData("LevelsButton", "Levels (scene 3)", "HomeButton")]
		[InlineData("AboutButton", "About (scene 4)", "CloseButton")]
		public void EachMenuButtonFadesToItsSceneAndBack(string button, string scene, string back)
		{
			Host host = Fresh.Host();
			host.Do("wait 1");
			Assert.Contains("sounds: menu-button", host.Do("click " + button));
			// The pattern asks for a fade value from 0.1 to 0.9 at 0.3 s, so the fade is partway
			// through when checked.
			Assert.Matches("fade: 0\\.[1-9]", host.Do("wait 0.3"));
			Assert.StartsWith("== " + scene, host.Do("wait 1"));
			host.Do("click " + back);
			Assert.StartsWith("== Menu (scene 0)", host.Do("wait 1"));
		}

		[Fact]
		public void PlayRunsTheMenuExitAndLoadsTheGame()
		{
			Host host = Fresh.Host();
			host.Do("click PlayButton");
			Animator menu = Anim("MMLoop");
			Assert.Equal("Play", menu.CurrentState);
			Assert.False(Anim("ButtonPanel").GetBool("Visible"));
			// At 1.2 s the menu is still loaded but playing MM-Exit with the logo mostly faded,
			// and half a second later the game scene has loaded.
			Assert.StartsWith("== Menu (scene 0)", host.Do("wait 1.2"));
			Assert.Equal("MM-Exit", menu.CurrentState);
			Assert.True(Get<Image>("logo").color.a < 0.2f);
			Assert.StartsWith("== Game (scene 1)", host.Do("wait 0.5"));
		}

		[Fact]
		public void VolumesAndModeAreSavedAndKeptAfterARestart()
		{
			Host host = Fresh.Host();
			host.Do("click OptionsButton");
			host.Do("wait 1");
			host.Do("slide MusicSlider 0.5");
			float db;
			GameManager.Timecrunch.masterMixer.GetFloat("musicVol", out db);
			// Half volume on the slider sets the music mixer to -40 dB.
			Assert.Equal(-40f, db);
			Assert.Equal(0.5f, GamePrefs.MusicVolume());
			Slider music = Get<Slider>("MusicSlider");
			Transform gear = Host.Find("MusicSliderGearBottom").transform;
			// The bottom gear follows the handle's x position, and both gears turn to 180 degrees
			// at half volume.
			Assert.Equal(music.handleRect.position.x, gear.position.x, 3);
			Assert.Equal(180f, gear.rotation.eulerAngles.z, 3);
			Assert.Equal(180f, Host.Find("MusicSliderGearTop").transform.rotation.eulerAngles.z, 3);

			host.Do("slide SoundSlider 0.3");
			host.Do("click ModeControl -200 0");
			// A click on the mode control's left part marks FAST, but the preference still reads
			// NORMAL until Resume closes the options.
			Assert.Equal(GameMode.NORMAL, GamePrefs.mode());
			host.Do("click ResumeButton");
			Assert.Equal(GameMode.FAST, GamePrefs.mode());
			Assert.StartsWith("== Menu (scene 0)", host.Do("wait 1"));

			host = Restart();
			host.Do("click OptionsButton");
			host.Do("wait 1");
			// After the restart, the sliders and the mode control show the saved 0.5, 0.3 and
			// FAST.
			Assert.Equal(0.5f, Get<Slider>("MusicSlider").value);
			Assert.Equal(0.3f, Get<Slider>("SoundSlider").value, 3);
			Assert.Equal((int)GameMode.FAST, Anim("ModeControl").GetInteger("Mode"));
		}

		[Theory]
		[InlineData("MusicSlider", "musicVol")]
		[InlineData("SoundSlider", "soundVol")]
		public void ASliderUnderThreePercentIsSilent(string slider, string mixer)
		{
			Host host = Fresh.Host();
			host.Do("click OptionsButton");
			host.Do("wait 1");
			host.Do("slide " + slider + " 0.02");
			// A value of 0.02 snaps to 0, sets the mixer to -80 dB and turns that channel off.
			Assert.Equal(0f, Get<Slider>(slider).value);
			float db;
			GameManager.Timecrunch.masterMixer.GetFloat(mixer, out db);
			Assert.Equal(-80f, db);
			Assert.False(slider == "MusicSlider" ? GamePrefs.MusicEnabled() : GamePrefs.SoundEnabled());
			// Silent music pauses the song; silent sound drops the mode click.
			string screen = host.Do("click ModeControl");
			Assert.Equal(slider == "MusicSlider", screen.Contains("options-mode"));
			Assert.Equal(slider != "MusicSlider", GameManager.Timecrunch.GetComponent<AudioSource>().isPlaying);
		}

		[Theory]
		[InlineData(-101, GameMode.FAST)]
		[InlineData(99, GameMode.NORMAL)]
		[InlineData(101, GameMode.ARGONAUT)]
		public void TheModeControlsThirdsPickTheMode(int dx, GameMode mode)
		{
			Host host = Fresh.Host();
			host.Do("click OptionsButton");
			host.Do("wait 1");
			// The first click lands at -2 * dx, in a different third from the target, so the
			// second click has to change the mode. For dx = 99 that is -198, which selects FAST
			// before 99 in the middle third picks NORMAL, while -101 and 101 lie just outside the
			// middle third.
			host.Do("click ModeControl " + (-2 * dx) + " 0");
			host.Do("click ModeControl " + dx + " 0");
			Assert.Equal((int)mode, Anim("ModeControl").GetInteger("Mode"));
		}

		[Fact]
		public void StageOneIsFreeAndStageTwoLockedOnTheNextPage()
		{
			Host host = Fresh.Host();
			host.Do("click LevelsButton");
			string screen = host.Do("wait 1");
			Assert.Contains("StageText1: Stage 1", screen);
			Assert.Contains("UnlockAethyr1: Free", screen);
			Assert.False(Get<Button>("PrevButton").interactable);
			Assert.True(Get<Button>("LevelButton").interactable);

			screen = host.Do("click NextButton");
			Stage two = Resources.Load<Stage>("Stage2");
			Assert.Contains("StageText1: Stage 2", screen);
			// Stage 2 shows 0 of its minAethyr in the scroller's red and keeps its level button
			// locked.
			Assert.Contains("UnlockAethyr1: 0/" + two.minAethyr, screen);
			Assert.Equal(Get<StageScroller>("Scroller1").red, Get<Text>("UnlockAethyr1").color);
			Assert.False(Get<Button>("LevelButton").interactable);
			Assert.True(Host.Find("LockedIcon").activeSelf);
			Assert.True(Get<Button>("PrevButton").interactable);

			Assert.Contains("StageText1: Stage 1", host.Do("click PrevButton"));
		}

		[Fact]
		public void ALevelShowsItsSavedStarsScoreCoinAndLights()
		{
			// The save file is written between Fresh.Start and building the Host, so the new host
			// starts on that save.
			Fresh.Start();
			Directory.CreateDirectory(Fresh.DataDir);
			File.WriteAllText(Fresh.SaveFile, "{\"level\":1,\"stage\":\"Stage1\",\"levels\":"
				+ "[{\"level\":\"" + Resources.Load<Stage>("Stage1").levels[1].name + "\",\"wonArgo\":true,\"maxAethyrs\":2,\"highscore\":420}]}");
			Host host = new Host();
			host.Do("click LevelsButton");
			host.Do("wait 1");
			LevelSelectButton[] buttons = Host.Find("Content1").GetComponentsInChildren<LevelSelectButton>();
			LevelSelectButton first = buttons[0], saved = buttons[1];
			Assert.False(first.lights.activeSelf);
			Assert.False(first.otisCoin.activeSelf);
			// High scores are shown as seven zero-padded digits, so 420 reads 0000420.
			Assert.Equal("0000000", first.highScore.text);
			Assert.True(saved.lights.activeSelf);
			Assert.True(saved.otisCoin.activeSelf);
			Assert.Equal("0000420", saved.highScore.text);
			Assert.True(saved.aethyr2.GetComponent<Animator>().GetBool("Collected"));
			Assert.False(saved.aethyr3.GetComponent<Animator>().GetBool("Collected"));
			// The saved level is scrolled into the middle: one button step left of the first level's place.
			Assert.Equal(370f - 320f, Host.Find("Content1").transform.localPosition.x, 3);
		}

		[Fact]
		public void ADragSnapsToTheNearestButton()
		{
			Host host = Fresh.Host();
			host.Do("click LevelsButton");
			host.Do("wait 1");
			Transform content = Host.Find("Content1").transform;
			float start = content.localPosition.x;
			host.Do("drag Scroller1 -200");
			host.Do("wait 3");
			// A drag of 200 is more than half of the 320 spacing between buttons, so after
			// settling the content has moved exactly one button to the left.
			Assert.Equal(start - 320f, content.localPosition.x, 3);
		}

		[Fact]
		public void ClickingALevelRecordsItAndStartsTheGame()
		{
			Host host = Fresh.Host();
			host.Do("click LevelsButton");
			host.Do("wait 1");
			GameObject second = Host.Find("Content1").transform.GetChild(1).gameObject;
			// A direct press and release on the second button's position, with one frame in
			// between, counts as a click on that exact button.
			Input.HostPress(second.transform.position, second);
			Engine.Frame();
			Input.HostRelease();
			Assert.Contains("sounds: levels-level", host.Do("wait 0.1"));
			Assert.Equal("Stage1", SaveData.data.stage);
			// The click saves the stage and the button's index, and it sets the manager's level
			// before the game scene loads.
			Assert.Equal(1, SaveData.data.level);
			Assert.Equal(Resources.Load<Stage>("Stage1").levels[1], GameManager.Timecrunch.level);
			Assert.StartsWith("== Game (scene 1)", host.Do("wait 1"));
		}

		[Fact]
		public void AboutTogglesSwapHelpAndPiecesAndSetTheStartupHelp()
		{
			Host host = Fresh.Host();
			host.Do("click AboutButton");
			host.Do("wait 1");
			AboutController about = Get<AboutController>("About");
			Assert.True(about.showHelpStart.isOn);
			host.Do("toggle HelpToggle");
			Assert.False(about.helpScroll.activeSelf);
			Assert.True(about.pieceScroll.activeSelf);
			host.Do("toggle HelpToggle");
			Assert.True(about.helpScroll.activeSelf);
			host.Do("toggle StartupHelpToggle");
			Assert.False(GamePrefs.showHelp());
			Assert.Contains("OpenURL", host.Do("click LinkButton"));
			host.Do("click CloseButton");
			Assert.StartsWith("== Menu (scene 0)", host.Do("wait 1"));

			host = Restart();
			host.Do("click AboutButton");
			host.Do("wait 1");
			// The startup-help choice was stored, so after a restart the toggle still shows it
			// off.
			Assert.False(Get<Toggle>("StartupHelpToggle").isOn);
		}

		[Fact]
		public void ALandscapeStartPromptsUntilTurnedUpright()
		{
			Host host = Fresh.Host(landscape: true);
			Assert.Contains("RotateText: Turn the device upright", host.Do("wait 1"));
			Assert.DoesNotContain("RotateText", host.Do("orientation portrait"));
			// Once the device is upright the prompt is gone and the StartupRotator object has been
			// removed.
			Assert.Null(GameObject.Find("StartupRotator"));
		}

		[Fact]
		public void ATabletStartLoadsTheTabletScenes()
		{
			Host host = Fresh.Host(tablet: true, landscape: true);
			// A tablet start loads the tablet scenes, numbered 5, 8 and 9 here, and not the phone
			// ones.
			Assert.StartsWith("== TabletMenu (scene 5)", host.Do("wait 1"));
			Assert.Null(GameObject.Find("StartupRotator"));
			host.Do("click LevelsButton");
			string screen = host.Do("wait 1");
			Assert.StartsWith("== TabletLevels (scene 8)", screen);
			// The tablet level select shows two stages per page, so the second page holds stages 3
			// and 4 and Next is disabled there.
			Assert.Contains("StageText2: Stage 2", screen);
			screen = host.Do("click NextButton");
			Assert.Contains("StageText1: Stage 3", screen);
			Assert.Contains("StageText2: Stage 4", screen);
			Assert.False(Get<Button>("NextButton").interactable);
			host.Do("click HomeButton");
			host.Do("wait 1");
			host.Do("click AboutButton");
			Assert.StartsWith("== TabletAbout (scene 9)", host.Do("wait 1"));
		}

		[Fact]
		public void TheTestSceneCountsReversesAndTurnsTheDial()
		{
			Host host = Fresh.Host();
			host.Do("scene 10");
			Animator counter = Anim("Counter");
			host.Do("key space");
			Assert.Equal(5, counter.GetInteger("Count"));
			host.Do("key down");
			Assert.True(counter.GetBool("Reverse"));
			host.Do("key right 0.1");
			// Holding the right key for 0.1 s raises the counter's speed to 3.
			Assert.Equal(3f, counter.speed, 3);

			Animator dial = Anim("Dial");
			host.Do("press Dial 150 0");
			// Pressing 150 to the side of the dial sets its rate to -6.25.
			Assert.Equal(-6.25f, dial.GetFloat("Rate"), 3);
			host.Do("wait 0.5");
			host.Do("release");
			Assert.Equal(0f, dial.GetFloat("Rate"));
			float angle = Host.Find("Dial").transform.rotation.eulerAngles.z;
			Assert.NotEqual(0f, angle);
			// After release the rate drops to 0 and the dial comes to rest on a nonzero multiple
			// of 9 degrees.
			Assert.Equal(0f, angle % 9f, 3);
			Assert.True(Get<ArrowController>("Dial").clock > 0);
		}
	}
}
