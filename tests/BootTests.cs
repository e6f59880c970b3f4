/*
 * Starts from the Boot scene and checks that after one second the show text is the Menu scene's
 * main menu, with the version label matching versionText.
 */
using UnityEngine;
using Xunit;

public class BootTests : HostFixture {
	[Fact]
	public void StartLoadsTheMenuFromBoot() {
		Start("Boot");
		Assert.Equal("Boot", EngineLoop.sceneName);
		Wait(1f);
		string show = Run("show");
		Assert.StartsWith("scene: Menu\nscreen MainMenuScreen\n", show);
		string version = Object.FindObjectOfType<MainMenuScreen>().versionText;
		Assert.Contains("text MainMenuScreen/versionLabel \"" + version + "\"", show);
		Assert.Contains("button MainMenuScreen/customGameButton", show);
	}
}
