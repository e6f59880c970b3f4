using UnityEngine;
using Xunit;

public class BootTests : HostFixture {
	[Fact]
	public void StartLoadsTheMenuFromBoot() {
		Start("Boot");
		Assert.Equal("Boot", EngineLoop.sceneName);
		Wait(1f);
		Assert.StartsWith("scene: Menu", Run("show"));
	}

	[Fact]
	public void PlayerStatisticsSurviveARestart() {
		Start("Boot");
		Player.gamesPlayed = 3;
		Restart();
		Assert.Equal(3, Player.gamesPlayed);
	}
}
