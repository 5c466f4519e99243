using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>GameManager's and GamePrefs' rules that need no game board.</summary>
	public class RulesTests
	{
		[Fact]
		public void FastModeWinsTheSmallerBonus()
		{
			Fresh.Host();
			GameManager gm = GameManager.Timecrunch;
			GamePrefs.mode(GameMode.FAST);
			gm.score = 2000;
			gm.collectBonus = 1000;
			gm.aethyrCount = 1;
			gm.UpdateWins();
			Assert.Equal(23000, gm.total);
			Assert.False(SaveData.data.dataFor(gm.level).wonArgo);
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
		public void StoredModeIsClampedIntoTheEnum()
		{
			Fresh.Start();
			PlayerPrefs.SetInt(GamePrefs.MODE_KEY, 7);
			Assert.Equal(GameMode.ARGONAUT, GamePrefs.mode());
			PlayerPrefs.SetInt(GamePrefs.MODE_KEY, -3);
			Assert.Equal(GameMode.NORMAL, GamePrefs.mode());
		}
	}
}
