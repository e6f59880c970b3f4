using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial: the scene "Tutorial" played through with taps, and quit from the pause menu.
/// </summary>
public class TutorialTests : HostFixture {
	Tutorial tutorial;
	Faction player;

	[Fact]
	public void PlaysTheTutorialThroughAndReturnsToTheCampaignMap() {
		StartTutorial();
		Assert.Equal(5, tutorial.stages.Count);

		// 1. Build a factory on the platform the pointer shows.
		StructureTutorialStage structure = Assert.IsType<StructureTutorialStage>(tutorial.stages[0]);
		Assert.Equal("Tap a free platform of your base and build a Factory", Message());
		Platform platform = tutorial.playerStartPoint.platforms.Single(p => Near(p.position, tutorial.pointer.position));
		Assert.Null(platform.structure);
		Tap(platform.position);
		Assert.Equal("", Run("tap buildingsButtons[1]"));
		Assert.IsType<Factory>(platform.structure);
		WaitFor(() => !tutorial.stages.Contains(structure), 15f);

		// 2. Build three units: the constructor button is enabled now.
		UnitsTutorialStage units = Assert.IsType<UnitsTutorialStage>(tutorial.stages[0]);
		WaitFor(() => Message() == "Tap Units and build 3 units", 3f);
		Assert.Equal("", Run("tap constructorButton"));
		ConstructorScreen constructorScreen = UnityEngine.Object.FindObjectOfType<ConstructorScreen>();
		Assert.True(constructorScreen.show);
		int ordered = 0;
		for (float time = 0f; ordered < TutorialScene.UNITS_COUNT; time += 1f) {
			Assert.True(time < 120f, "the units were never paid for");
			if (!constructorScreen.constructButton.disable) {
				Assert.Equal("", Run("tap constructButton"));
				ordered++;
			}
			Wait(1f);
		}
		Assert.Equal("", Run("tap closeButton"));
		WaitFor(() => !tutorial.stages.Contains(units), 30f);
		Assert.Equal(TutorialScene.UNITS_COUNT, player.elements.OfType<Unit>().Count());

		// 3. Double-tap the unit the pointer follows.
		SelectionTutorialStage selection = Assert.IsType<SelectionTutorialStage>(tutorial.stages[0]);
		WaitFor(() => Message() == "Double-tap a unit to select its group", 3f);
		Assert.True(tutorial.pointer.show);
		Unit unit = player.elements.OfType<Unit>().First();
		Assert.True(Near(unit.position, tutorial.pointer.position));
		Assert.Equal("", Run("doubletap " + Coordinates(unit.position)));
		Assert.True(tutorial.playerController.unitSelection.selectedUnitsCount > 0);
		Assert.DoesNotContain(selection, tutorial.stages);

		// 4. Select all and send them to the neutral point the pointer shows.
		CaptureTutorialStage capture = Assert.IsType<CaptureTutorialStage>(tutorial.stages[0]);
		WaitFor(() => Message() == "Move your units to the beacon to capture the point", 3f);
		ControlPoint point = Map.Find().controlPoints[TutorialScene.CAPTURE_POINT];
		Assert.True(tutorial.pointer.show);
		Assert.True(Near(point.position, tutorial.pointer.position));
		Assert.Null(point.faction);
		Assert.Equal("", Run("tap selectionButton"));
		Assert.Equal(TutorialScene.UNITS_COUNT, tutorial.playerController.unitSelection.selectedUnitsCount);
		Tap(point.position);
		WaitFor(() => point.faction == player, 30f);
		Assert.DoesNotContain(capture, tutorial.stages);

		// 5. Pan the camera to the enemy base, walk up to it and attack the structure the red
		// pointer shows.
		DestroyTutorialStage destroy = Assert.IsType<DestroyTutorialStage>(tutorial.stages[0]);
		WaitFor(() => Message() == "Destroy the enemy base", 3f);
		Faction enemy = tutorial.factions.Single(f => f != player);
		Structure enemyBase = enemy.elements.OfType<Structure>().Single();
		Assert.True(tutorial.pointer.show);
		Assert.True(Near(enemyBase.position, tutorial.pointer.position));
		Assert.Equal(Color.red.r, tutorial.pointer.cursor.color.r);
		Assert.Equal(0f, tutorial.pointer.cursor.color.g);
		Assert.Equal("", Run("drag -5 5 -25 5"));
		Assert.Equal("", Run("tap 18 0"));
		WaitFor(() => !enemyBase.disable, 15f);
		Tap(enemyBase.position);
		WaitFor(() => tutorial.completed, 30f);
		Assert.False(enemyBase.alive);
		Assert.Empty(tutorial.stages);
		Assert.False(tutorial.pointer.show);

		// The tutorial is done for the campaign; the statistics' Done goes back to the campaign map.
		Assert.True(DominationScenario.IsTutorialDone());
		Assert.True(Player.lastGameResult);
		ReturnToCampaignMap();
		Assert.False(UnityEngine.Object.FindObjectOfType<DominationScreen>().tutorialDialog.show);
	}

	// Other structures than the factory: the pointer moves on to a free platform while there is
	// one, and with none left another structure is still built whole: a refinery's harvester
	// goes to work.
	[Fact]
	public void OtherStructuresMoveThePointerToAFreePlatformWhileThereIsOne() {
		StartTutorial();
		player.SetResources(1000);
		for (int i = 0; i < 3; i++) {
			Platform platform = tutorial.playerStartPoint.platforms.Single(p => Near(p.position, tutorial.pointer.position));
			Tap(platform.position);
			Assert.Equal("", Run("tap buildingsButtons[2]"));
			Assert.IsType<Supply>(platform.structure);
		}
		Assert.All(tutorial.playerStartPoint.platforms, p => Assert.NotNull(p.structure));

		Vector3 position = tutorial.playerStartPoint.platforms.First(p => p.structure is Supply).position;
		Tap(position);
		Assert.Equal("", Run("tap removeButton"));
		Tap(position);
		Assert.Equal("", Run("tap buildingsButtons[0]"));
		Assert.IsType<StructureTutorialStage>(tutorial.stages[0]);
		Wait(7f);
		Harvester[] harvesters = player.elements.OfType<Harvester>().ToArray();
		Assert.Equal(2, harvesters.Length);
		Assert.All(harvesters, h => Assert.NotEqual(Harvester.State.None, h.state));
	}

	[Fact]
	public void QuitFromThePauseMenuReturnsToTheCampaignMap() {
		StartTutorial();
		Assert.IsType<StructureTutorialStage>(tutorial.stages[0]);
		Assert.Equal("Tap a free platform of your base and build a Factory", Message());

		Assert.Equal("", Run("tap menuButton"));
		Assert.True(Game.paused);
		Assert.Equal("", Run("tap quitButton"));
		Assert.False(Game.paused);
		Assert.True(tutorial.completed);

		Assert.False(DominationScenario.IsTutorialDone());
		ReturnToCampaignMap();
		// Not done, so the campaign map asks again.
		Assert.True(UnityEngine.Object.FindObjectOfType<DominationScreen>().tutorialDialog.show);
	}

	/// <summary>
	/// The first stage starts 2 s after the scene.
	/// </summary>
	void StartTutorial() {
		Start("Tutorial");
		Wait(3f);
		tutorial = UnityEngine.Object.FindObjectOfType<Tutorial>();
		player = tutorial.playerController.faction;
		Assert.True(player.player);
		Assert.Equal(2, tutorial.factions.Count);
	}

	/// <summary>
	/// The final screen, then the statistics (2 s later); their Done loads the menu through the
	/// loading screen, and the menu opens on the campaign map.
	/// </summary>
	void ReturnToCampaignMap() {
		StatisticsScreen statistics = UnityEngine.Object.FindObjectOfType<StatisticsScreen>();
		WaitFor(() => statistics.show, 5f);
		Assert.Equal("", Run("tap buttonDone"));
		Wait(3f);
		Assert.Equal("Menu", EngineLoop.sceneName);
		Assert.True(UnityEngine.Object.FindObjectOfType<DominationScreen>().show);
		Assert.StartsWith("scene: Menu\nscreen DominationScreen\n", Run("show"));
	}

	string Message() {
		UITaskMessage message = UnityEngine.Object.FindObjectOfType<UITutorialMessenger>().message;
		return message.labelView.show ? message.labelView.text : "";
	}

	void Tap(Vector3 position) {
		Assert.Equal("", Run("tap " + Coordinates(position)));
	}

	static string Coordinates(Vector3 position) {
		return position.x.ToString(CultureInfo.InvariantCulture) + " " + position.z.ToString(CultureInfo.InvariantCulture);
	}

	static bool Near(Vector3 a, Vector3 b) {
		return (new Vector2(a.x, a.z) - new Vector2(b.x, b.z)).magnitude < 0.01f;
	}

	void WaitFor(Func<bool> condition, float seconds) {
		for (float time = 0f; !condition(); time += 0.5f) {
			Assert.True(time < seconds, "waited " + seconds + " s in vain");
			Wait(0.5f);
		}
	}
}
