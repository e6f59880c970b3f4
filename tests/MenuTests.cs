/*
 * Plays the Menu scene through `tap`, `key` and `show` commands, after Start and a half-second
 * wait in every test. It checks the quit confirmation, the rating prompt's conditions, the links
 * that buttons open, and the custom game screen's tabs, map stepping and kept choices. Tap fails
 * on any printed reply, Selected turns a tab list into the indices of its selected tabs, and
 * OpenedUrls records the links opened during one command.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The main menu and the custom game setup, through the menu scene and taps.
/// </summary>
public class MenuTests : HostFixture {
	[Fact]
	public void EscapeAsksBeforeQuitting() {
		Start("Menu");
		Wait(0.5f);
		MainMenuScreen menu = Object.FindObjectOfType<MainMenuScreen>();
		// Escape opens the quit screen and hides the menu. Cancel brings the menu back with
		// EngineLoop.quit still false, and only confirm sets it.
		Run("key Escape");
		Assert.True(menu.quitScreen.show);
		Assert.False(menu.show);

		Tap("quitScreen/cancelButton");
		Assert.True(menu.show);
		Assert.False(menu.quitScreen.show);
		Assert.False(EngineLoop.quit);

		Run("key Escape");
		Tap("quitScreen/confirmButton");
		Assert.True(EngineLoop.quit);
	}

	[Fact]
	public void RatingPromptOpensOnceAndConfirmOpensTheStorePage() {
		// Ten games with the last one won opens the prompt at once.
		Player.gamesPlayed = 10;
		Player.lastGameResult = true;
		Start("Menu");
		Wait(0.5f);
		MainMenuScreen menu = Object.FindObjectOfType<MainMenuScreen>();
		Assert.True(menu.rateScreen.show);
		Assert.False(menu.show);

		Assert.Equal(new[] { "https://example.com/app" }, OpenedUrls("tap rateScreen/confirmButton"));
		Assert.True(menu.show);

		// Restart saves and reloads the prefs file. The prompt stays closed afterwards, so the
		// answer outlives the run.
		Restart("Menu");
		Wait(0.5f);
		menu = Object.FindObjectOfType<MainMenuScreen>();
		Assert.True(menu.show);
		Assert.False(menu.rateScreen.show);
	}

	[Fact]
	public void RatingPromptCancelReturnsToTheMenuAndIsNotOfferedAgain() {
		Player.gamesPlayed = 12;
		Player.lastGameResult = true;
		Start("Menu");
		Wait(0.5f);
		MainMenuScreen menu = Object.FindObjectOfType<MainMenuScreen>();
		// Cancel opens no link, yet after a restart the prompt is still not offered.
		Assert.Empty(OpenedUrls("tap rateScreen/cancelButton"));
		Assert.True(menu.show);

		Restart("Menu");
		Wait(0.5f);
		Assert.False(Object.FindObjectOfType<MainMenuScreen>().rateScreen.show);
	}

	/// <summary>
	/// Nine won games, or ten with a lost last game, leave the menu up and the prompt closed.
	/// </summary>
	[Theory]
	[InlineData(9, true)]
	[InlineData(10, false)]
	public void RatingPromptNeedsTenGamesAndTheLastOneWon(int games, bool won) {
		Player.gamesPlayed = games;
		Player.lastGameResult = won;
		Start("Menu");
		Wait(0.5f);
		MainMenuScreen menu = Object.FindObjectOfType<MainMenuScreen>();
		Assert.True(menu.show);
		Assert.False(menu.rateScreen.show);
	}

	[Fact]
	public void MoreGamesOpensTheMakersPage() {
		Start("Menu");
		Wait(0.5f);
		Assert.Equal(new[] { "https://example.com/games" }, OpenedUrls("tap moreGamesButton"));
	}

	[Fact]
	public void CustomGameTabsSelectOneAtATime() {
		CustomGameScreen screen = OpenCustomGame();
		// A later tap in a group replaces its earlier pick. Factions go 2 then 1, leaving only 1
		// selected, and that sets Player.faction and the main material's color.
		Tap("factionsTabs[2]");
		Tap("modsTabs[3]");
		Tap("difficultyTabs[2]");
		Tap("factionsTabs[1]");

		Assert.Equal(new[] { 1 }, Selected(screen.factionsTabs));
		Assert.Equal(new[] { 3 }, Selected(screen.modsTabs));
		Assert.Equal(new[] { 2 }, Selected(screen.difficultyTabs));
		Assert.Equal(1, Player.faction);
		Assert.Equal(screen.data.factions[1].color, screen.mainMaterial.color);
		Assert.Contains("tab CustomGameScreen/modsTabs[3] \"EvE\" selected", Run("show"));
	}

	[Fact]
	public void MapButtonsWrapAround() {
		CustomGameScreen screen = OpenCustomGame();
		Assert.Equal("Map2", screen.mapView.texture.name);
		// From the opening Map2, prev gives Map4 and next from Map4 gives Map2, so stepping either
		// way alternates between them.
		Tap("prevMapButton");
		Assert.Equal("Map4", screen.mapView.texture.name);
		Tap("nextMapButton");
		Assert.Equal("Map2", screen.mapView.texture.name);
		Tap("nextMapButton");
		Assert.Contains("view CustomGameScreen/mapView Map4", Run("show"));
		Tap("nextMapButton");
		Assert.Equal("Map2", screen.mapView.texture.name);
	}

	[Fact]
	public void ModesPastTheFirstSkipMapsForFewerThanThreePlayers() {
		CustomGameScreen screen = OpenCustomGame();
		Assert.Equal("Map2", screen.mapView.texture.name);
		// In mode 1 the view moves from Map2 to Map4, and both buttons keep it there. Back in mode
		// 0, next reaches Map2 again.
		Tap("modsTabs[1]");
		Assert.Equal("Map4", screen.mapView.texture.name);
		Tap("nextMapButton");
		Assert.Equal("Map4", screen.mapView.texture.name);
		Tap("prevMapButton");
		Assert.Equal("Map4", screen.mapView.texture.name);
		Tap("modsTabs[0]");
		Tap("nextMapButton");
		Assert.Equal("Map2", screen.mapView.texture.name);
	}

	[Fact]
	public void ChoicesAreShownAgainWhenTheScreenReopensAndAfterARestart() {
		CustomGameScreen screen = OpenCustomGame();
		Tap("factionsTabs[3]");
		Tap("modsTabs[2]");
		Tap("difficultyTabs[1]");
		Tap("CustomGameScreen/closeButton");
		Wait(0.5f);
		Assert.True(Object.FindObjectOfType<MainMenuScreen>().show);
		Assert.False(screen.show);

		Tap("customGameButton");
		AssertChoices(screen);

		// mode, difficulty and map are saved when the game starts
		EngineLoop.RegisterScene("Map4", () => { });
		// Map4 is registered as an empty scene, so the start can finish loading before Restart
		// saves and reloads the prefs.
		Tap("startButton");
		Wait(1f);
		Restart("Menu");
		Wait(0.5f);
		Tap("customGameButton");
		AssertChoices(Object.FindObjectOfType<CustomGameScreen>());
	}

	[Fact]
	public void StartShowsTheLoadingScreenThenLoadsTheChosenMap() {
		EngineLoop.RegisterScene("Map4", () => { });
		CustomGameScreen screen = OpenCustomGame();
		Tap("factionsTabs[1]");
		Tap("prevMapButton");
		Tap("startButton");
		// Right after the tap only the loading screen is up and the scene is still Menu. The
		// switch to Map4 comes within the next second.
		Assert.True(Object.FindObjectOfType<LoadingScreen>().show);
		Assert.False(screen.show);
		Assert.Equal("Menu", EngineLoop.sceneName);

		Wait(1f);
		Assert.Equal("Map4", EngineLoop.sceneName);
		Assert.Equal(0, ScenarioLoader.id);
		Assert.Equal(1, Player.faction);
		Assert.Equal(1, CustomScenario.mapIndex);
	}

	/// <summary>
	/// Opens the custom game screen from a freshly started menu and asserts it is shown. Callers
	/// then tap its parts by bare names such as factionsTabs[2].
	/// </summary>
	private CustomGameScreen OpenCustomGame() {
		Start("Menu");
		Wait(0.5f);
		Tap("customGameButton");
		CustomGameScreen screen = Object.FindObjectOfType<CustomGameScreen>();
		Assert.True(screen.show);
		return screen;
	}

	/// <summary>
	/// Expects the picks made before closing: faction 3, mode 2, difficulty 1, with Map4 in view.
	/// </summary>
	private void AssertChoices(CustomGameScreen screen) {
		Assert.True(screen.show);
		Assert.Equal(new[] { 3 }, Selected(screen.factionsTabs));
		Assert.Equal(new[] { 2 }, Selected(screen.modsTabs));
		Assert.Equal(new[] { 1 }, Selected(screen.difficultyTabs));
		Assert.Equal("Map4", screen.mapView.texture.name);
	}

	/// <summary>
	/// Any text printed by the tap command fails the test at the tap that caused it.
	/// </summary>
	private void Tap(string name) {
		Assert.Equal("", Run("tap " + name));
	}

	/// <summary>
	/// Returns indices rather than buttons, so one pick compares equal to an array such as {1}, and
	/// no pick gives an empty array.
	/// </summary>
	private static int[] Selected(List<UITabButton> tabs) {
		return Enumerable.Range(0, tabs.Count).Where(i => tabs[i].selected).ToArray();
	}

	/// <summary>
	/// The list's Add is subscribed to onOpenURL for this one command only. The finally removes it
	/// even if Run throws, and a command that opens nothing returns an empty list.
	/// </summary>
	private List<string> OpenedUrls(string command) {
		List<string> urls = new List<string>();
		EngineLoop.onOpenURL += urls.Add;
		try {
			Run(command);
		} finally {
			EngineLoop.onOpenURL -= urls.Add;
		}
		return urls;
	}
}
