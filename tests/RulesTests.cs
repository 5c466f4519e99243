using UnityEngine;
using Xunit;

namespace Tests
{
	public class RulesTests
	{
		[Fact]
		public void SoundBelowOnePercentIsSavedAsSilent()
		{
			Fresh.Start();
			GamePrefs.SoundVolume(0.005f);
			Assert.Equal(0f, GamePrefs.SoundVolume());
			Assert.False(GamePrefs.SoundEnabled());
		}
	}
}
