using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>GameManager's and GamePrefs' rules that need no game board.</summary>
	public class RulesTests
	{
		[Theory]
		[InlineData(GameMode.NORMAL, 53000)]
		[InlineData(GameMode.FAST, 23000)]
		[InlineData(GameMode.ARGONAUT, 103000)]
		public void WinTotalAddsTheModeBonus(GameMode mode, int total)
		{
			Fresh.Host();
			GameManager gm = GameManager.Timecrunch;
			GamePrefs.mode(mode);
			gm.score = 2000;
			gm.collectBonus = 1000;
			gm.aethyrCount = 1;
			gm.usedFuel = 0;
			gm.UpdateWins();
			Assert.Equal(total, gm.total);
			LevelData data = SaveData.data.dataFor(gm.level);
			Assert.Equal(total, data.highscore);
			Assert.Equal(mode == GameMode.ARGONAUT, data.wonArgo);
		}

		[Fact]
		public void FuelIsChargedOnlyWhenTheRunTiesTheBestAethyrCount()
		{
			Fresh.Host();
			GameManager gm = GameManager.Timecrunch;
			gm.score = 3000;
			gm.aethyrCount = 2;
			gm.usedFuel = 10;
			gm.UpdateWins();
			Assert.Equal(52000, gm.total);

			// Fewer aethyrs than the best run: no fuel cost, and the high score stays.
			gm.aethyrCount = 1;
			gm.UpdateWins();
			Assert.Equal(53000, gm.total);
			Assert.Equal(53000, SaveData.data.dataFor(gm.level).highscore);
			Assert.Equal(2, SaveData.data.dataFor(gm.level).maxAethyrs);

			// The cost never takes the total below 0.
			gm.aethyrCount = 2;
			gm.usedFuel = 600;
			gm.UpdateWins();
			Assert.Equal(0, gm.total);
		}

		[Fact]
		public void VolumesMapOntoTheMixerAndSilenceBelowOnePercent()
		{
			Fresh.Host();
			GameManager gm = GameManager.Timecrunch;
			float db;
			gm.adjustMusicVolume(0.5f);
			gm.masterMixer.GetFloat("musicVol", out db);
			Assert.Equal(-40f, db);

			gm.adjustSoundVolume(0.005f);
			gm.masterMixer.GetFloat("soundVol", out db);
			Assert.Equal(-80f, db);
			Assert.Equal(0f, GamePrefs.SoundVolume());
			Assert.False(GamePrefs.SoundEnabled());
		}

		[Fact]
		public void StoredModeIsClampedIntoTheEnum()
		{
			Fresh.Start();
			PlayerPrefs.SetInt(GamePrefs.MODE_KEY, 7);
			Assert.Equal(GameMode.ARGONAUT, GamePrefs.mode());
			PlayerPrefs.SetInt(GamePrefs.MODE_KEY, -3);
			Assert.Equal(GameMode.NORMAL, GamePrefs.mode());
		}

		[Fact]
		public void HelpShowsUntilHidden()
		{
			Fresh.Start();
			Assert.True(GamePrefs.showHelp());
			GamePrefs.showHelp(false);
			Assert.False(GamePrefs.showHelp());
		}
	}
}
