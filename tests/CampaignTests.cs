using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The campaign: the corporations screen, the campaign map in the menu scene, its
/// battles, the resume after a restart and the tutorial prompt, through the menu scene and taps.
/// The map has four areas, one a faction: area a holds elements 3a (the capital), 3a+1 and 3a+2,
/// named Zone(3a+1)..Zone(3a+3). Blue's capital Zone1 borders Zone2 and Zone3; Zone2 borders
/// Yellow's Zone12, Zone3 Red's Zone5.
/// </summary>
public class CampaignTests : HostFixture {
	private DominationScreen screen { get { return Object.FindObjectOfType<DominationScreen>(); } }
	private DominationMap map { get { return screen.dominationMap; } }

	private void Tap(string name) {
		Assert.Equal("", Run("tap " + name));
		Wait(0.1f);
	}

	// the main menu's Campaign button, then a corporation
	private void OpenCampaign(int id) {
		Tap("MainMenuScreen/dominationButton");
		Tap("corporationsButtons[" + id + "]");
		Wait(0.5f);
	}

	private void OpenNewCampaign(int id) {
		Start("Menu");
		Wait(0.5f);
		OpenCampaign(id);
		Tap("tutorialDialog/cancelButton");
	}

	private DominationScenario StartBattle() {
		Tap("DominationScreen/startButton");
		Wait(1f);
		return Object.FindObjectOfType<DominationScenario>();
	}

	private void TapAt(float x, float z) {
		Run(System.FormattableString.Invariant($"tap {x} {z}"));
		Wait(0.1f);
	}

	/// <summary>
	/// Plays a battle on Map2 from the base at (-22, 0) to a win, as a player would: the camera
	/// zoomed out, a factory beside the refinery, units up to the supply limit, the middle point;
	/// then, with the camera dragged over to the enemy's base at (22, 0), every unit sent at the
	/// enemy's structures one by one (more units built as money comes), then onto its point.
	/// </summary>
	private void WinBattle(DominationScenario battle) {
		Faction player = battle.factions[0], enemy = battle.factions[1];
		Run("pinch 0.3");
		TapAt(-18.5f, 3.5f);
		Tap("buildingScreen/buildingsButtons[" + (int)Scenario.Construction.Factory + "]");
		Wait(6.5f);
		for (int i = 0; i < 200 && !battle.completed; i++) {
			if (i % 10 == 0 && player.totalSupply < player.supplyLimit && player.resources >= 75) {
				Tap("HUD/constructorButton");
				Tap("constructorScreen/constructButton");
				Tap("constructorScreen/closeButton");
			}
			if (i == 60) {
				Tap("HUD/selectionButton");
				TapAt(0f, 1f);
			}
			if (i == 90)
				Run("drag -10 8 -30 8");
			if (i > 90 && i % 10 == 0) {
				Structure target = enemy.elements.OfType<Structure>().OrderBy(s => s.position.x).FirstOrDefault();
				Tap("HUD/selectionButton");
				if (target != null)
					TapAt(target.position.x, target.position.z);
				else
					TapAt(22f, 0f);
			}
			Wait(0.5f);
		}
		Assert.True(battle.completed, Run("show"));
	}

	// after the final screen, the statistics screen's Done
	private void EndBattle() {
		Wait(2.5f);
		Tap("statisticsScreen/buttonDone");
		Wait(1f);
	}

	private List<DominationMapElement> Zones(int faction) {
		return map.elements.Where(e => e.faction == screen.data.factions[faction]).ToList();
	}

	private string[] Owners() {
		return map.elements.Select(e => e.faction == null ? "-" : e.faction.name).ToArray();
	}

	[Fact]
	public void CorporationsShowTheirProgressAndOneOpensItsCampaignMapZoomedIn() {
		for (int i = 0; i < 7; i++)
			DominationScenario.IncreaseScenarioProgress(2);
		Start("Menu");
		Wait(0.5f);
		Tap("MainMenuScreen/dominationButton");
		string show = Run("show");
		Assert.Contains("screen CorporationsScreen", show);
		for (int i = 0; i < 4; i++)
			Assert.Contains("button CorporationsScreen/corporationsButtons[" + i + "] \"" + MenuData.factionNames[i] + "\"", show);
		Assert.Contains("text CorporationsScreen/progressLabels[0] \"0%\"", show);
		Assert.Contains("text CorporationsScreen/progressLabels[2] \"50%\"", show);

		Tap("corporationsButtons[2]");
		Wait(1.5f);
		Assert.True(screen.show);
		Assert.False(Object.FindObjectOfType<CorporationsScreen>().show);
		Assert.Equal(2, DominationScenario.id);
		Assert.Equal(2, Player.faction);
		Assert.Equal(MenuData.factionColors[2], screen.mainMaterial.color);
		SpaceScene space = Object.FindObjectOfType<SpaceScene>();
		Assert.Equal(space.cameraZoomPoint, space.mainCamera.transform.position);

		// the map's Close leads back to the main menu
		Tap("tutorialDialog/cancelButton");
		Tap("DominationScreen/closeButton");
		Wait(1.5f);
		Assert.True(Object.FindObjectOfType<MainMenuScreen>().show);
		Assert.Equal(space.cameraDefaultPoint, space.mainCamera.transform.position);
	}

	[Fact]
	public void ANewCampaignPlacesTheCapitalsSharesTheResourcesAndOffersTheBorderZones() {
		OpenNewCampaign(0);

		for (int i = 0; i < 4; i++)
			Assert.Equal(new[] { map.startLocations[i] }, Zones(i));
		Assert.Equal(8, map.elements.Count(e => e.faction == null));

		// each area got one resource set, and each set went to one area
		List<int> sets = map.areas.Select(area => MenuData.setResources.ToList().FindIndex(set =>
			Enumerable.Range(0, 3).All(t => set[t] == area.elements[t].resources && MenuData.tileResearch[t] == area.elements[t].research))).ToList();
		Assert.Equal(new[] { 0, 1, 2, 3 }, sets.OrderBy(s => s));

		// the zones next to the capital can be chosen, the nearest one is
		DominationMapElement capital = map.elements[0], zone2 = map.elements[1], zone3 = map.elements[2];
		Assert.Equal(new[] { zone2, zone3 }, map.elements.Where(e => !e.disable));
		string show = Run("show");
		Assert.Contains("view DominationScreen/dominationMap/elements[1]/view/pointView marker", show);
		Assert.Contains("view DominationScreen/dominationMap/elements[2]/view/pointView marker", show);
		Assert.DoesNotContain("elements[3]/view/pointView", show);
		Assert.Contains("text DominationScreen/infoBar/zoneLabel \"Zone2\"", show);

		// resources: 100 and those of the capital; research: the capital's half level
		Assert.Contains("text DominationScreen/resourcesBar/valueLabel \"" + (100 + capital.resources) + "\"", show);
		Assert.Contains("text DominationScreen/researchBar/valueLabel \"50%\"", show);

		Tap("dominationMap/elements[2]");
		show = Run("show");
		Assert.Contains("text DominationScreen/infoBar/zoneLabel \"Zone3\"", show);
		Assert.Contains("text DominationScreen/infoBar/resourcesLabel \"Resources: +" + zone3.resources + "\"", show);
		Assert.Contains("text DominationScreen/infoBar/researchLabel \"Technology: +75%\"", show);
		// the arrow goes from the capital to the zone
		Assert.Equal(capital.position, screen.pointArrowView.position);
		Assert.True(Vector3.Distance(zone3.position, screen.pointArrowView.targetPoint.position) < 0.01f);
		// forces: a neutral tier 0 zone gives the player four segments of six
		Material blue = screen.infoBar.forceBar.colorsSchemes[0];
		Assert.Equal(4, screen.infoBar.forceBar.elements.Count(e => e.gameObject.GetComponent<Renderer>().sharedMaterial == blue));

		// a zone away from the border is not taken
		Tap("dominationMap/elements[6]");
		Assert.Contains("text DominationScreen/infoBar/zoneLabel \"Zone3\"", Run("show"));
	}

	[Fact]
	public void WinningABattleTakesTheZoneLosingDoesNotAndQuitReturnsToTheGrownMap() {
		OpenNewCampaign(0);
		DominationMapElement zone2 = map.elements[1];
		int capitalResources = map.elements[0].resources, zone2Resources = zone2.resources;

		// Zone2 is of tier 0: the small map, against the nearest faction, Yellow
		DominationScenario battle = StartBattle();
		Assert.Equal("Map2", EngineLoop.sceneName);
		Assert.Equal(1, ScenarioLoader.id);
		Assert.Equal(new[] { "Blue", "Yellow" }, battle.factions.Select(f => f.name));
		Faction player = battle.factions[0], enemy = battle.factions[1];
		Assert.Same(player, PlayerContoller.Find().faction);
		Assert.Equal(100 + capitalResources, player.resources);
		Assert.Equal(100, enemy.resources);
		// technology: none for the player, the first (the tracks lab) for the enemy
		Assert.True(player.constructor.CheckStructureAvailability((int)Scenario.Construction.Factory));
		Assert.False(player.constructor.CheckStructureAvailability((int)Scenario.Construction.TracksLab));
		Assert.True(enemy.constructor.CheckStructureAvailability((int)Scenario.Construction.TracksLab));
		Assert.False(enemy.constructor.CheckStructureAvailability((int)Scenario.Construction.CannonLab));

		WinBattle(battle);
		Assert.Contains("text finalScreen/message/labelView \"VICTORY\"", Run("show"));
		EndBattle();

		// straight back to the campaign map: Zone2 is Blue's, each enemy took a zone
		Assert.Equal("Menu", EngineLoop.sceneName);
		Assert.True(screen.show);
		Assert.False(Object.FindObjectOfType<MainMenuScreen>().show);
		Assert.Same(screen.data.factions[0], map.elements[1].faction);
		Assert.Equal(1 / 14f, DominationScenario.GetScenarioProgress(0));
		for (int i = 1; i < 4; i++)
			Assert.Equal(2, Zones(i).Count);
		// a half level and three quarters: the first technology
		string show = Run("show");
		Assert.Contains("text DominationScreen/resourcesBar/valueLabel \"" + (100 + capitalResources + zone2Resources) + "\"", show);
		Assert.Contains("text DominationScreen/researchBar/valueLabel \"25%\"", show);
		Assert.Contains("dialog TechnologyDialog\n  text TechnologyDialog/titleText \"Tracks Lab\"", show);
		Tap("TechnologyDialog/doneButton");
		Assert.False(screen.technologyDialog.show);

		// the next zone, Zone3, lost by leaving through the pause menu
		string[] owners = Owners();
		StartBattle();
		Assert.Equal("Map2", EngineLoop.sceneName);
		Tap("HUD/menuButton");
		Tap("menuScreen/quitButton");
		Assert.Contains("text finalScreen/message/labelView \"DEFEAT\"", Run("show"));
		EndBattle();

		Assert.True(screen.show);
		Assert.NotSame(screen.data.factions[0], map.elements[2].faction);
		Assert.Equal(1 / 14f, DominationScenario.GetScenarioProgress(0));
		Assert.Equal(2, DominationScenario.session);
		Assert.True(map.elements.Count(e => e.faction == null) < owners.Count(o => o == "-"));
	}

	[Fact]
	public void TakingTheLastZoneShowsTheCongratulation() {
		OpenNewCampaign(0);
		Tap("DominationScreen/closeButton");
		// the campaign as saved after many battles: every zone Blue's but Zone2
		DominationScenario.session = 1;
		for (int i = 1; i <= 12; i++)
			if (i != 2)
				DominationMapElement.SetFaction("Zone" + i, 0);
		OpenCampaign(0);
		Assert.Equal(new[] { map.elements[1] }, map.elements.Where(e => !e.disable));

		DominationScenario battle = StartBattle();
		WinBattle(battle);
		EndBattle();

		Assert.Equal(12, Zones(0).Count);
		Assert.True(screen.congratulationDialog.show);
		Assert.Contains("dialog CongratulationDialog", Run("show"));
		Tap("CongratulationDialog/doneButton");
		Wait(0.5f);
		Assert.False(screen.show);
		Assert.True(Object.FindObjectOfType<MainMenuScreen>().show);
	}

	[Fact]
	public void ACampaignResumesAfterARestartAsItWasLeft() {
		OpenNewCampaign(3);
		StartBattle();
		Tap("HUD/menuButton");
		Tap("menuScreen/quitButton");
		EndBattle();
		string[] owners = Owners();
		int[] resources = map.elements.Select(e => e.resources).ToArray();
		float[] research = map.elements.Select(e => e.research).ToArray();
		string show = Run("show");

		Restart();
		Wait(1f);
		OpenCampaign(3);
		Assert.Equal(owners, Owners());
		Assert.Equal(resources, map.elements.Select(e => e.resources));
		Assert.Equal(research, map.elements.Select(e => e.research));
		// the same map, zone, bars and no tutorial prompt
		Assert.Equal(show, Run("show"));
	}

	[Fact]
	public void TheFirstVisitOffersTheTutorialConfirmLoadsItCancelIsNotAskedAgain() {
		EngineLoop.RegisterScene(MenuData.TUTORIAL_MAP, () => { });
		Start("Menu");
		Wait(0.5f);
		OpenCampaign(1);
		Assert.True(screen.tutorialDialog.show);
		Tap("tutorialDialog/confirmButton");
		Assert.False(screen.tutorialDialog.show);
		Wait(1f);
		Assert.Equal("Tutorial", EngineLoop.sceneName);
		Assert.False(DominationScenario.IsTutorialDone());

		Restart("Menu");
		Wait(0.5f);
		OpenCampaign(1);
		Assert.True(screen.tutorialDialog.show);
		Tap("tutorialDialog/cancelButton");
		Assert.False(screen.tutorialDialog.show);
		Assert.True(screen.show);

		Tap("DominationScreen/closeButton");
		Wait(0.5f);
		OpenCampaign(1);
		Assert.False(screen.tutorialDialog.show);
		Restart("Menu");
		Wait(0.5f);
		OpenCampaign(1);
		Assert.True(screen.show);
		Assert.False(screen.tutorialDialog.show);
	}
}
