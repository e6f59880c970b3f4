/*
 * Plays a skirmish on Map2 through the same text commands that player gestures map to, checking
 * both the game objects and the text that "show" prints. Most tests call StartBattle first, which
 * sets the static custom game choices and only then loads the map. Tap, TapAt and Drag each
 * require Run to reply with an empty string and then let 0.1 seconds pass, so a command's effect
 * can be asserted on the next line. The properties look up the controller and the scenario again
 * on every access, so they always refer to the scene that is currently loaded.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A skirmish on Map2 (player Blue against one computer opponent), played through the input path:
/// taps on HUD buttons by name and on the map by ground point. The player's base is at (-22, 0):
/// its free platforms at (-18.5, 3.5), (-18.5, -3.5) and (-25.5, -3.5), the refinery at
/// (-25.5, 3.5), the rally point at (-17, 0) and the first unit at (-16, 0). The neutral point is
/// at (0, 0), the enemy's base at (22, 0).
/// </summary>
public class BattleTests : HostFixture {
	// the custom game's choices as the menu saves them, then the map itself
	private void StartBattle() {
		// These assignments must come before Start: they are what the map reads as the menu's
		// choices, here faction 0 against one computer opponent.
		Player.faction = 0;
		CustomScenario.mode = CustomScenario.Mode.PvE;
		CustomScenario.difficulty = 0;
		CustomScenario.mapIndex = 0;
		ScenarioLoader.id = ScenarioLoader.CUSTOM_GAME;
		Start("Map2");
		// Lets the match run for 0.2 seconds so that the bases exist before any test queries them.
		Wait(0.2f);
	}

	/// <summary>
	/// Each access calls Find again; no reference is held between scene loads.
	/// </summary>
	private Faction player { get { return PlayerContoller.Find().faction; } }
	private Faction enemy { get { return Scenario.Find().factions[1]; } }
	private UnitSelection selection { get { return PlayerContoller.Find().unitSelection; } }
	private HUD hud { get { return PlayerContoller.Find().hud; } }

	private static T[] Elements<T>(Faction faction) where T : Target {
		// OfType keeps elements of T or of a type derived from it. ToArray takes a copy, so
		// destroying elements later does not change an array that has already been returned.
		return faction.elements.OfType<T>().ToArray();
	}

	private Structure StructureAt(Faction faction, float x, float z) {
		// Single fails the test if there is no structure, or more than one, within 0.1 of (x, z),
		// so a build that did not happen is caught here.
		return Elements<Structure>(faction).Single(s => Near(s.position, x, z));
	}

	private static bool Near(Vector3 point, float x, float z, float range = 0.1f) {
		// Only x and z are compared and height is ignored. For example, a point at (-16, 0.5,
		// 0.05) is within 0.1 of (-16, 0): the distance is 0.05.
		return Vector2.Distance(new Vector2(point.x, point.z), new Vector2(x, z)) < range;
	}

	// the computer opponent stops giving orders, so that its units stand where a test puts them
	private void StopTheComputer() {
		// FindObjectsOfType returns only active objects. Disabling the component stops Unity from
		// calling its Update.
		foreach (AIController controller in UnityEngine.Object.FindObjectsOfType<AIController>())
			controller.enabled = false;
	}

	private void Tap(string name) {
		// Any reply text fails the assertion, and Assert.Equal shows that text as the actual
		// value.
		Assert.Equal("", Run("tap " + name));
		Wait(0.1f);
	}

	private void TapAt(float x, float z, string gesture = "tap") {
		// Invariant formatting always writes floats with a '.', so -18.5 never becomes -18,5 under
		// a comma-decimal culture. The gesture is "tap" unless the caller passes, for example,
		// "doubletap".
		Assert.Equal("", Run(FormattableString.Invariant($"{gesture} {x} {z}")));
		Wait(0.1f);
	}

	private void Drag(float x1, float z1, float x2, float z2) {
		// The drag runs from the ground point (x1, z1) to (x2, z2), also with culture-invariant
		// numbers.
		Assert.Equal("", Run(FormattableString.Invariant($"drag {x1} {z1} {x2} {z2}")));
		Wait(0.1f);
	}

	// the line of the show text that starts so
	private static string Line(string show, string start) {
		// Single throws if the prefix matches no line or several lines, so a prefix must pick out
		// exactly one line.
		return show.Split('\n').Single(line => line.StartsWith(start));
	}

	// tap an own free platform and a button of the building screen
	private Structure Build(float x, float z, int index) {
		// The tap must open the building screen, which is asserted, before the button index is
		// valid. The structure returned is whatever now stands on the platform, still under
		// construction.
		TapAt(x, z);
		Assert.True(hud.buildingScreen.show);
		Tap("buildingScreen/buildingsButtons[" + index + "]");
		return StructureAt(player, x, z);
	}

	[Fact]
	public void MatchStartGivesBothBasesARefineryAndAUnitAndTheHudShowsResourcesAndSupply() {
		// Unlike the others, this test reaches Map2 through the menu's buttons instead of
		// StartBattle, so it covers the whole start path.
		Start("Menu");
		Wait(1f);
		Tap("MainMenuScreen/customGameButton");
		Wait(0.5f);
		Tap("CustomGameScreen/startButton");
		Wait(2f);

		Assert.Equal("Map2", EngineLoop.sceneName);
		Assert.Equal(2, Scenario.Find().factions.Count);
		foreach (Faction faction in Scenario.Find().factions) {
			Assert.Contains(Elements<Structure>(faction), s => s.name == "Refinery" && s.ready);
			Assert.NotEmpty(Elements<Unit>(faction));
		}
		Assert.True(player.player);
		// Supply 1 is the single starting unit, and the label "1/5" shows supply over limit.
		Assert.Equal(1, player.supply);
		string show = Run("show");
		Assert.Contains("HUD/resourcesBar/resourcesLabel \"$300\"", show);
		Assert.Contains("HUD/resourcesBar/supplyLabel \"1/5\"", show);
		Assert.Contains("faction Blue (player): resources 300, supply 1/5, points 0", show);
		Assert.Contains("  Refinery (-25.5, 3.5) health 100%", show);
		Assert.Contains("  Unit Wheels+Gun Free (-16, 0) health 100%", show);
	}

	[Fact]
	public void TheFourPlayerMapGivesEachFactionOfAThreeWayMatchACornerBase() {
		// Faction 2, PvEvE and map index 1 give a three-faction match on Map4, in which the player
		// is Green.
		Player.faction = 2;
		CustomScenario.mode = CustomScenario.Mode.PvEvE;
		CustomScenario.mapIndex = 1;
		ScenarioLoader.id = ScenarioLoader.CUSTOM_GAME;
		Start("Map4");
		Wait(1f);

		Assert.Equal(3, Scenario.Find().factions.Count);
		Assert.Equal("Green", player.name);
		Map map = Map.Find();
		// Faction i must own start point i for indexes 0 to 2. The fourth start point, index 3,
		// stays without a faction.
		for (int i = 0; i < 3; i++) {
			Faction faction = Scenario.Find().factions[i];
			Assert.Same(faction, map.GetStartPoint(i).faction);
			Assert.Contains(Elements<Structure>(faction), s => s.name == "Refinery");
			Assert.NotEmpty(Elements<Unit>(faction));
		}
		Assert.Null(map.GetStartPoint(3).faction);
		Assert.Contains("camera (-20, -20)", Run("show"));
	}

	[Fact]
	public void TheHarvesterMinesItsPointsCrystalsAndBringsIncome() {
		StartBattle();
		MineralPoint mineralPoint = Map.Find().controlPoints[0].mineralPoint;
		Assert.Equal(300, player.resources);

		// Eight seconds give the harvester time to deliver at least one load. The starting money
		// of 300 must reach at least 325.
		Wait(8f);

		Harvester harvester = Elements<Harvester>(player).Single();
		Assert.True(player.resources >= 325);
		// Nothing is spent in this test, so every coin above the starting 300 must be counted as
		// mined.
		Assert.Equal(player.resources - 300, player.statistics.minerals);
		Assert.Equal(3 * 500 - player.statistics.minerals, Enumerable.Range(0, 3).Sum(i => mineralPoint.GetMinerals(i)) - harvester.resources);
		Assert.Contains("HUD/resourcesBar/resourcesLabel \"$" + player.resources + "\"", Run("show"));
	}

	[Fact]
	public void SupplyAndItsLimitFollowUnitsAndDepots() {
		StartBattle();
		Assert.Equal(1, player.supply);
		Assert.Equal(5, player.supplyLimit);

		// The depot raises the limit only when it is ready, not when it is ordered.
		Structure depot = Build(-18.5f, -3.5f, (int)Scenario.Construction.Depot);
		Assert.Equal(5, player.supplyLimit);
		Wait(4.5f);
		Assert.True(depot.ready);
		// A ready depot adds 5 to the limit: 5 becomes 10.
		Assert.Equal(10, player.supplyLimit);
		Assert.Contains("HUD/resourcesBar/supplyLabel \"1/10\"", Run("show"));

		// a unit that dies takes its supply along
		Elements<Unit>(player).Single().Hit(new Damage(1000f, null));
		Wait(0.1f);
		Assert.Equal(0, player.supply);
		Assert.Equal(1, player.statistics.lost);
		Assert.Contains("HUD/resourcesBar/supplyLabel \"0/10\"", Run("show"));

		// and the depot's removal its limit
		TapAt(-18.5f, -3.5f);
		Tap("structureScreen/removeButton");
		Assert.Equal(5, player.supplyLimit);
	}

	[Fact]
	public void BuildingPaysShowsConstructionAndTheStructureBecomesReady() {
		StartBattle();
		// Tapping a free own platform opens the building screen.
		TapAt(-18.5f, 3.5f);
		string show = Run("show");
		Assert.Contains("screen buildingScreen", show);
		// The "\n" right after the price means no " disabled" flag follows it, so the Factory
		// button is enabled.
		Assert.Contains("button buildingScreen/buildingsButtons[1] \"Factory\" \"$150\"\n", show);
		// the armory needs a factory first
		string armory = Line(show, "  button buildingScreen/buildingsButtons[3] ");
		Assert.Contains("\"Armory\"", armory);
		Assert.Contains("\"$150\"", armory);
		Assert.EndsWith(" disabled", armory);

		Tap("buildingScreen/buildingsButtons[1]");
		Structure factory = StructureAt(player, -18.5f, 3.5f);
		// 300 minus the factory's 150 leaves 150.
		Assert.Equal(150, player.resources);
		Assert.Equal(Structure.State.Construction, factory.state);
		Assert.Contains("  Factory (-18.5, 3.5) health 100% Construction", Run("show"));
		Assert.True(hud.show);

		// the platform opens for the construction; stopped and played again in one frame, it is
		// open again at once
		ConstructionAnimation animation = factory.platform.constructionAnimation;
		Wait(1.1f);
		Assert.Equal(ConstructionAnimation.State.Constructing, animation.state);
		factory.platform.SetMode(Platform.Mode.Default);
		factory.platform.SetMode(Platform.Mode.Construction);
		Wait(0.1f);
		Assert.Equal(ConstructionAnimation.State.Constructing, animation.state);

		// Together with the 1.2 seconds waited above, this makes 6.2 seconds since the order,
		// enough for the factory to be ready.
		Wait(5f);
		Assert.True(factory.ready);
		// the refinery given at the start counts too
		Assert.Equal(2, player.statistics.structures);

		// now the armory can be built, but there is not enough money for it
		TapAt(-18.5f, -3.5f);
		// The armory line must no longer be the disabled one seen before the factory existed.
		Assert.NotEqual(armory, Line(Run("show"), "  button buildingScreen/buildingsButtons[3] "));
		// Harvester income has changed the money by now, so the test checks the rule itself: the
		// button is disabled exactly when fewer than 150 are left.
		Assert.Equal(player.resources < 150, hud.buildingScreen.buildingsButtons[3].disable);
		Tap("buildingScreen/closeButton");
		Assert.True(hud.show);
	}

	[Fact]
	public void TheStructureScreenRepairsADamagedStructureForMoneyAndRemovesOneForARefund() {
		StartBattle();
		Structure refinery = StructureAt(player, -25.5f, 3.5f);
		refinery.Hit(new Damage(100f, null));
		// 100 damage leaves half the health, and any missing health makes the state Repairable.
		Assert.Equal(0.5f, refinery.heathRate, 3);
		Assert.Equal(Structure.State.Repairable, refinery.state);

		TapAt(-25.5f, 3.5f);
		Assert.True(hud.structureScreen.show);
		int resources = player.resources;
		// The repair is paid while it runs, so the money has already dropped after two seconds.
		Tap("structureScreen/repairButton");
		Assert.Equal(Structure.State.Repairing, refinery.state);
		Wait(2f);
		Assert.True(refinery.heathRate > 0.5f);
		Assert.True(player.resources < resources);

		// half the health back for half the price, in half of health / repairSpeed after a second
		Wait(2f);
		Assert.Equal(1f, refinery.heathRate, 3);
		Assert.Equal(Structure.State.Default, refinery.state);
		Assert.InRange(resources - player.resources, 50, 51); // the last mineral is paid whole

		TapAt(-25.5f, 3.5f);
		resources = player.resources;
		Tap("structureScreen/removeButton");
		// Removing the refinery refunds 75.
		Assert.Equal(resources + 75, player.resources);
		Assert.DoesNotContain(refinery, player.elements);
		// The refinery's platform, index 3 of the player's point, must be empty, and its harvester
		// must be gone with it.
		Assert.Null(Map.Find().controlPoints[0].platforms[3].structure);
		Assert.Empty(Elements<Harvester>(player));
	}

	[Fact]
	public void AUnitOrderPaysWaitsForAFactoryAndTheUnitWalksToTheRallyPointOrIsCanceledWithARefund() {
		StartBattle();
		// without a factory the constructor screen says what is missing
		Tap("HUD/constructorButton");
		string show = Run("show");
		Assert.Contains("screen constructorScreen", show);
		Assert.Contains("\"Factory\"", show);
		Assert.True(hud.constructorScreen.constructButton.disable);
		Tap("constructorScreen/closeButton");

		Build(-18.5f, 3.5f, (int)Scenario.Construction.Factory);
		Wait(6f);
		Tap("HUD/constructorButton");
		// No " disabled" follows the price of 75, so the order can be placed.
		Assert.Contains("button constructorScreen/constructButton \"$75\"\n", Run("show"));
		int resources = player.resources;
		Tap("constructorScreen/constructButton");
		Assert.Equal(resources - 75, player.resources);
		Assert.Single(player.orderController.orders);
		// totalSupply counts the queued order as well: 1 unit plus 1 ordered gives 2 while the
		// unit is not yet built.
		Assert.Equal(2, player.totalSupply);
		Tap("constructorScreen/closeButton");
		// A queued order appears as the first button of the order bar.
		Assert.Contains("button HUD/orderBar/orderButtons[0]\n", Run("show"));

		Wait(5f);
		Assert.Empty(player.orderController.orders);
		Assert.Equal(2, Elements<Unit>(player).Length);
		// The statistics count the starting unit too, which gives 2 units.
		Assert.Equal(2, player.statistics.units);
		Wait(2f);
		Unit unit = Elements<Unit>(player)[1];
		// The new unit must end within 2.5 of the rally point (-17, 0) and be idle.
		Assert.True(Near(unit.position, -17f, 0f, 2.5f));
		Assert.Equal(Unit.State.Free, unit.controller.state);

		// a queued order canceled from the order bar gives the money back
		Wait(3f);
		resources = player.resources;
		Tap("HUD/constructorButton");
		Tap("constructorScreen/constructButton");
		Assert.Equal(resources - 75, player.resources);
		Tap("constructorScreen/closeButton");
		// Tapping the queued order cancels it. The 75 comes back and totalSupply returns to the 2
		// units that exist.
		Tap("HUD/orderBar/orderButtons[0]");
		Assert.Equal(resources, player.resources);
		Assert.Empty(player.orderController.orders);
		Assert.Equal(2, player.totalSupply);
	}

	[Fact]
	public void TapsSelectAUnitAGroupOrAllAndMoveThem() {
		StartBattle();
		Unit first = Elements<Unit>(player).Single();
		// The second unit stands only 0.8 from the first, and the third stands 5 away.
		Unit second = player.constructor.ConstructUnit(new Vector3(-16f, 0f, 0.8f), Quaternion.identity, 0, 0);
		Unit third = player.constructor.ConstructUnit(new Vector3(-16f, 0f, -5f), Quaternion.identity, 0, 0);
		Wait(0.2f);

		TapAt(-16f, 0f);
		// A single tap selects only the tapped unit, even with another unit 0.8 away.
		Assert.Equal(1, selection.selectedUnitsCount);
		// With a unit selected, a tap on open ground orders a move there.
		TapAt(-12f, 4f);
		Assert.Equal(Unit.State.Move, first.controller.state);
		Wait(2f);
		Assert.True(Near(first.position, -12f, 4f, 0.3f));
		// The unselected second unit must stay where it was placed.
		Assert.True(Near(second.position, -16f, 0.8f));

		// a double tap on the ground drops the selection, on a unit it takes the unit's group
		TapAt(-10f, -8f, "doubletap");
		Assert.Equal(0, selection.selectedUnitsCount);
		// The first unit is moved back beside the second in code, so the group can be tested.
		first.MoveTo(new Vector3(-16f, 0f, 0f));
		Wait(2f);
		TapAt(-16f, 0f, "doubletap");
		// A double tap takes two of the three units; the third, 5 away, is left out.
		Assert.Equal(2, selection.selectedUnitsCount);

		// the selection button takes all, and they spread around the point tapped
		Assert.Contains("button HUD/selectionButton \"All\" \"3\"", Run("show"));
		Tap("HUD/selectionButton");
		Assert.Equal(3, selection.selectedUnitsCount);
		TapAt(-10f, 0f);
		Wait(3f);
		foreach (Unit unit in new[] { first, second, third }) {
			// Each unit must end within 1.5 of the point and be idle, not stacked on the same
			// spot.
			Assert.True(Near(unit.position, -10f, 0f, 1.5f));
			Assert.Equal(Unit.State.Free, unit.controller.state);
		}
	}

	[Fact]
	public void AUnitAttacksAnEnemyTappedOrDraggedOnto() {
		StartBattle();
		Unit first = Elements<Unit>(player).Single();
		Unit second = player.constructor.ConstructUnit(new Vector3(-16f, 0f, -4f), Quaternion.identity, 0, 0);
		StopTheComputer();
		Unit target = enemy.constructor.ConstructUnit(new Vector3(-12f, 0f, 0f), Quaternion.identity, 1, 1);
		Wait(0.5f);
		// The target, 4 from the first unit, must not be disabled, so it can be tapped.
		Assert.False(target.disable);

		TapAt(-16f, 0f);
		// With the first unit selected, tapping the enemy orders an attack on it.
		TapAt(-12f, 0f);
		Assert.Equal(Unit.State.Attack, first.controller.state);
		Assert.Same(target, first.controller.target);

		// A drag that starts on the second unit selects only that unit and makes it attack what
		// the drag ends on.
		Drag(-16f, -4f, target.position.x, target.position.z);
		Assert.Equal(1, selection.selectedUnitsCount);
		Assert.Equal(Unit.State.Attack, second.controller.state);
		Assert.Same(target, second.controller.target);

		Wait(2f);
		Assert.True(target.heathRate < 1f);
	}

	[Fact]
	public void TheRallyPointMovesByDragOrButtonAndTheCameraPansZoomsAndFollowsTheMiniMap() {
		StartBattle();
		RallyPoint rallyPoint = UnityEngine.Object.FindObjectOfType<RallyPoint>();
		DynamicCamera camera = DynamicCamera.Find();
		Assert.True(Near(rallyPoint.position, -17f, 0f));

		// A drag that starts on the rally point moves the rally point instead of the camera.
		Drag(-17f, 0f, -14f, 3f);
		Assert.True(Near(rallyPoint.position, -14f, 3f, 0.3f));

		// the map follows the finger: dragging the ground west moves the camera east
		Vector3 start = camera.position;
		// The drag goes 5 west over the ground, so the camera must move more than 3 east.
		Drag(-10f, 6f, -15f, 6f);
		Assert.True(camera.position.x - start.x > 3f);
		Wait(1f);

		float zoom = camera.zoom;
		// Pinch 2 lowers zoom, and pinch 0.5 raises it again.
		Run("pinch 2");
		Assert.True(camera.zoom < zoom);
		zoom = camera.zoom;
		Run("pinch 0.5");
		Wait(0.2f);
		Assert.True(camera.zoom > zoom);

		// the middle of the mini map is the middle of the map
		Tap("HUD/miniMapController");
		Wait(2f);
		Assert.True(Near(camera.position, 0f, 0f, 0.5f));

		// The rally point must land at (0, 0), the camera's position after the mini map tap.
		Tap("HUD/rallyPointButton");
		Assert.True(Near(rallyPoint.position, 0f, 0f, 0.5f));
	}

	[Fact]
	public void UnitsAndTurretsFireWithDamageFromWeaponsAgainstArmourThatTheArmoryRaises() {
		StartBattle();
		StopTheComputer();
		// 1000 covers the factory, the armory, the upgrade and the turret.
		player.SetResources(1000);
		Build(-18.5f, 3.5f, (int)Scenario.Construction.Factory);
		Wait(6f);
		Build(-18.5f, -3.5f, (int)Scenario.Construction.Armory);
		Wait(6f);

		Tap("HUD/upgradesButton");
		Assert.True(hud.upgradesScreen.show);
		int resources = player.resources;
		Tap("upgradesScreen/upgradesButtons[0]");
		// The weapons upgrade costs 100, and level 1 must arrive within 5.5 seconds.
		Assert.Equal(resources - 100, player.resources);
		Assert.True(player.upgradesController.weaponsUpgrade.inProgress);
		Wait(5.5f);
		Assert.Equal(1, player.upgradesController.weaponsUpgrade.level);
		Tap("upgradesScreen/closeButton");

		// the gun shoots 10 a second, 10% more at weapons level 1: six shots for 60 health
		Unit unit = Elements<Unit>(player).Single();
		Unit target = enemy.constructor.ConstructUnit(new Vector3(-12.5f, 0f, 0f), Quaternion.identity, 0, 0);
		// Waits at most 3 seconds, in steps of 0.1, for the first hit to land.
		for (int i = 0; i < 30 && target.heathRate == 1f; i++)
			Wait(0.1f);
		// One shot is 10 × 1.1 = 11 of 60 health, so heathRate is 49/60, about 0.817.
		Assert.Equal(1f - 11f / 60f, target.heathRate, 3);
		// The target that is hit must fight back.
		Assert.Equal(Unit.State.Attack, target.controller.state);
		Wait(6f);
		// The destroyed target must leave its faction's elements and count as lost, while the
		// player's unit survives.
		Assert.False(target.alive);
		Assert.DoesNotContain(target, enemy.elements);
		Assert.Equal(1, enemy.statistics.lost);
		Assert.True(unit.alive);

		// the turret's 20 a shot, raised by the weapons level too, 10% less at armour level 1
		Structure turret = Build(-25.5f, -3.5f, (int)Scenario.Construction.Turret);
		Wait(5.5f);
		Assert.True(turret.ready);
		enemy.upgradesController.UpgradeArmor(1);
		// The target is placed 4.5 south of the turret at (-25.5, -3.5).
		target = enemy.constructor.ConstructUnit(new Vector3(-25.5f, 0f, -8f), Quaternion.identity, 0, 0);
		for (int i = 0; i < 30 && target.heathRate == 1f; i++)
			Wait(0.1f);
		// 20 × 1.1 × 0.9 = 19.8 of 60, so heathRate is about 0.67.
		Assert.Equal(1f - 20f * 1.1f * 0.9f / 60f, target.heathRate, 3);
	}

	[Fact]
	public void TheHitThatTakesTheLastHitPointsDestroysTheTarget() {
		StartBattle();
		StopTheComputer();
		// platform 0 and weapon 1: 70 health, seven hits of 10
		Unit target = enemy.constructor.ConstructUnit(new Vector3(10f, 0f, 8f), Quaternion.identity, 0, 1);
		// Six hits of 10 leave 10 of the 70 health.
		for (int i = 0; i < 6; i++)
			target.Hit(new Damage(10f, null));
		Assert.True(target.alive);
		target.Hit(new Damage(10f, null));
		Assert.False(target.alive);
	}

	[Fact]
	public void IdleUnitsNearAnAttackedUnitHelpIt() {
		StartBattle();
		StopTheComputer();
		Unit attacked = Elements<Unit>(player).Single();
		Unit near = player.constructor.ConstructUnit(new Vector3(-16f, 0f, -2f), Quaternion.identity, 0, 0);
		Unit far = player.constructor.ConstructUnit(new Vector3(-16f, 0f, 6f), Quaternion.identity, 0, 0);
		// The attacker stands 5.5 from the attacked unit. The near unit is 2 away and the far unit
		// 6 away.
		Unit attacker = enemy.constructor.ConstructUnit(new Vector3(-10.5f, 0f, 0f), Quaternion.identity, 0, 1);
		attacker.Attack(attacked);
		for (int i = 0; i < 30 && attacked.heathRate == 1f; i++)
			Wait(0.1f);

		Assert.True(attacked.heathRate < 1f);
		// The attacked unit turns on its attacker. Only the near unit joins, and the far unit
		// stays Free.
		Assert.Same(attacker, attacked.controller.target);
		Assert.Equal(Unit.State.Attack, near.controller.state);
		Assert.Same(attacker, near.controller.target);
		Assert.Equal(Unit.State.Free, far.controller.state);
	}

	[Fact]
	public void StandingOnAFreePointTakesItTheFogHidesEnemiesAndTheNotificationBarTellsOfThem() {
		StartBattle();
		StopTheComputer();
		// At the start every enemy element is disabled, and the show text marks it "hidden".
		Assert.All(enemy.elements, element => Assert.True(element.disable));
		Assert.Contains("  Refinery (25.5, 3.5) health 100% hidden", Run("show"));

		TapAt(-16f, 0f);
		// Selects the first unit and sends it to the neutral point at (0, 0).
		TapAt(0f, 0f);
		Wait(5f);
		// After 5 seconds the player is only the challenger. After 5 more the point is the
		// player's, and the points list reads "0 1".
		Assert.Same(player, Map.Find().controlPoints[1].controller.challenger);
		Assert.Contains("point 1 (0, 0) neutral, taken by Blue", Run("show"));
		Wait(5f);
		Assert.Same(player, Map.Find().controlPoints[1].faction);
		Assert.Contains("faction Blue (player): resources", Run("show"));
		Assert.Contains(", points 0 1,", Run("show"));

		// an enemy beyond the point's sight stays hidden until it comes near
		Unit scout = enemy.constructor.ConstructUnit(new Vector3(12f, 0f, 0f), Quaternion.identity, 0, 0);
		Wait(0.5f);
		Assert.True(scout.disable);
		scout.MoveTo(new Vector3(7f, 0f, 0f));
		Wait(2f);
		Assert.False(scout.disable);
		Assert.Contains("text HUD/notificationBar/messages[0]/labelView \"Enemy detected\"", Run("show"));

		// Killing the revealed enemy must post "Area cleared".
		scout.Hit(new Damage(1000f, null));
		Wait(1f);
		Assert.Contains("\"Area cleared\"", Run("show"));
	}

	[Fact]
	public void TakingTheEnemysLastPointWinsAndDoneReturnsToTheMenuThatCountsTheGame() {
		StartBattle();
		StopTheComputer();
		// the enemy's base was razed
		foreach (Target element in enemy.elements.ToArray())
			if (element.alive)
				element.Destroy();
		// Removes the enemy's money, so that with no elements it has nothing to use.
		enemy.SetResources(0);

		Tap("HUD/miniMapController");
		Wait(1f);
		// The selection button takes all the player's units, and the tap sends them to the enemy's
		// point at (22, 0).
		Tap("HUD/selectionButton");
		TapAt(22f, 0f);
		// Polls at most 80 times, every 0.25 seconds, which is 20 seconds, for the match to end.
		for (int i = 0; i < 80 && !Scenario.Find().completed; i++)
			Wait(0.25f);
		Assert.Same(player, Map.Find().controlPoints[2].faction);
		Assert.True(Scenario.Find().completed);
		string show = Run("show");
		Assert.Contains("screen finalScreen", show);
		Assert.Contains("\"VICTORY\"", show);

		// After 2.5 seconds the final screen gives way to the statistics screen, with the game
		// paused.
		Wait(2.5f);
		Assert.True(Game.paused);
		show = Run("show");
		Assert.Contains("screen statisticsScreen", show);
		Assert.Contains("\"Player\"", show);
		Assert.Contains("\"Enemy\"", show);
		Tap("statisticsScreen/buttonDone");
		Wait(1.5f);
		Assert.Equal("Menu", EngineLoop.sceneName);
		Assert.Equal(1, Player.gamesPlayed);
		Assert.True(Player.lastGameResult);
	}

	[Fact]
	public void LosingOurLastPointLoses() {
		StartBattle();
		StopTheComputer();
		// Removes the refinery, the player's only structure.
		TapAt(-25.5f, 3.5f);
		Tap("structureScreen/removeButton");
		Assert.Empty(Elements<Structure>(player));

		// an enemy unit stands on our point, ours stands off
		enemy.constructor.ConstructUnit(new Vector3(-22f, 0f, -1f), Quaternion.identity, 0, 0);
		Wait(5f);
		Assert.Same(enemy, Map.Find().controlPoints[0].faction);
		Assert.True(Scenario.Find().completed);
		Assert.Contains("\"DEFEAT\"", Run("show"));
		Assert.Equal(1, Player.gamesPlayed);
		Assert.False(Player.lastGameResult);
	}

	[Fact]
	public void ThePauseMenuPausesResumesSwitchesSoundAndQuitSurrenders() {
		StartBattle();
		Tap("HUD/menuButton");
		Assert.True(Game.paused);
		string show = Run("show");
		Assert.Contains("screen menuScreen", show);
		// The label names the action, so "Sound Off" is shown while sound is on.
		Assert.Contains("button menuScreen/soundButton \"Sound Off\"", show);

		Tap("menuScreen/soundButton");
		Assert.False(Game.sound);
		// Sound off sets the listener volume to 0.
		Assert.Equal(0f, AudioListener.volume);
		Assert.Contains("button menuScreen/soundButton \"Sound On\"", Run("show"));
		Tap("menuScreen/soundButton");
		Assert.True(Game.sound);

		Tap("menuScreen/resumeButton");
		Assert.False(Game.paused);
		Assert.True(hud.show);

		// Escape opens the paused menu, and a second Escape resumes the game with the HUD shown.
		Run("key Escape");
		Assert.True(Game.paused);
		Assert.True(hud.menuScreen.show);
		Run("key Escape");
		Assert.False(Game.paused);
		Assert.True(hud.show);

		Tap("HUD/menuButton");
		// Quitting through the menu unpauses the game and ends the match as a defeat, counted as a
		// lost game.
		Tap("menuScreen/quitButton");
		Assert.False(Game.paused);
		Assert.True(Scenario.Find().completed);
		Assert.Contains("\"DEFEAT\"", Run("show"));
		Assert.Equal(1, Player.gamesPlayed);
		Assert.False(Player.lastGameResult);
	}
}
