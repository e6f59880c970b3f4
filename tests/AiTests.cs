using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Phase = AIData.Opening.Phase;
using B = TechnologyModule.Buildings;

/// <summary>
/// The computer opponents (host/AiPrefabs: Easy, Normal, Hard) and the custom game's modes.
/// Map2: the player's base at (-22, 0), the neutral point at (0, 0), the computer's base at
/// (22, 0), the three points linked in a row. Map4: four bases in the corners and a neutral point
/// in the middle.
/// </summary>
public class AiTests : HostFixture {
	private static readonly string[] prefabNames = { "EasyAI", "NormalAI", "HardAI" };

	// the custom game's choices as the menu saves them, then the map itself
	private void StartBattle(CustomScenario.Mode mode, int difficulty, string map = "Map2") {
		Player.faction = 0;
		CustomScenario.mode = mode;
		CustomScenario.difficulty = difficulty;
		ScenarioLoader.id = ScenarioLoader.CUSTOM_GAME;
		Start(map);
	}

	// the player against a Normal computer on Map2, a moment after the start
	private AIController StartAgainstComputer(out Faction player, out Faction enemy) {
		StartBattle(CustomScenario.Mode.PvE, 1);
		Wait(0.2f);
		player = Scenario.Find().factions[0];
		enemy = Scenario.Find().factions[1];
		return Computer(enemy);
	}

	// the same choices through the custom game screen and its start button
	private void StartFromMenu(int mode, int difficulty) {
		Start("Boot");
		Wait(1f);
		Tap("MainMenuScreen/customGameButton");
		Tap("CustomGameScreen/modsTabs[" + mode + "]");
		Tap("CustomGameScreen/difficultyTabs[" + difficulty + "]");
		Tap("CustomGameScreen/startButton");
		Wait(1f);
		Assert.StartsWith("Map", EngineLoop.sceneName);
	}

	private void Tap(string name) {
		Assert.Equal("", Run("tap " + name));
		Wait(0.1f);
	}

	private static AIController Computer(Faction faction) {
		return UnityEngine.Object.FindObjectsOfType<AIController>().Single(c => c.faction == faction);
	}

	private static AISquad[] Squads(AIController computer) {
		return UnityEngine.Object.FindObjectsOfType<AISquad>().Where(s => s.transform.parent == computer.transform).ToArray();
	}

	private static Unit MakeUnit(Faction faction, int platform, int weapon, float x, float z) {
		return faction.constructor.ConstructUnit(new Vector3(x, 0f, z), Quaternion.identity, platform, weapon);
	}

	private static Unit[] MakeUnits(Faction faction, int count, int platform, int weapon, float x, float z) {
		Unit[] units = new Unit[count];
		for (int i = 0; i < count; i++)
			units[i] = MakeUnit(faction, platform, weapon, x + i, z);
		return units;
	}

	private static AISquad MakeSquad(AIController computer, params Unit[] units) {
		AISquad squad = AISquad.Instantiate(100);
		squad.Init(computer.tacticModule, 4, Target.Type.Ground);
		squad.position = units.Length > 0 ? units[0].position : Vector3.zero;
		foreach (Unit unit in units)
			squad.AddUnit(unit);
		return squad;
	}

	// a structure made at once on a free platform of the point (or, when it has none, of the map)
	private static Structure MakeStructure(Faction faction, ControlPoint point, int index) {
		Platform platform = point.platforms.Concat(Map.Find().controlPoints.SelectMany(p => p.platforms))
			.First(p => p.structure == null);
		return faction.constructor.ConstructStructure(platform, index, true);
	}

	private static bool Near(Vector3 a, Vector3 b, float range) {
		a.y = b.y = 0f;
		return Vector3.Distance(a, b) < range;
	}

	// ---------------------------------------------------------------- route graph

	// A small route graph: ground points A, B, C, E and the air point D between A and C.
	//   A(0,0) - D(10,0) - C(20,0) is the short way, over the air point;
	//   A(0,0) - B(10,10) - C(20,0) is the ground way; E(0,30) is linked to nothing.
	private KeyPoint[] BuildGraph() {
		KeyPoint[] points = null;
		EngineLoop.RegisterScene("Graph", () => {
			KeyPoint a = Point("A", 0f, 0f, Target.Type.Ground);
			KeyPoint b = Point("B", 10f, 10f, Target.Type.Ground);
			KeyPoint c = Point("C", 20f, 0f, Target.Type.Ground);
			KeyPoint d = Point("D", 10f, 0f, Target.Type.Air);
			KeyPoint e = Point("E", 0f, 30f, Target.Type.Ground);
			Link(a, b); Link(b, c); Link(a, d); Link(d, c);
			points = new[] { a, b, c, d, e };
			Map map = Make.Component<Map>("Map");
			map.controlPoints = new ControlPoint[0];
			map.keyPoints = points;
		});
		Start("Graph");
		return points;
	}

	private static KeyPoint Point(string name, float x, float z, Target.Type type) {
		KeyPoint point = Make.Component<KeyPoint>(name);
		point.position = new Vector3(x, 0f, z);
		point.type = type;
		point.connections = new List<KeyPoint>();
		return point;
	}

	private static void Link(KeyPoint a, KeyPoint b) {
		a.connections.Add(b);
		b.connections.Add(a);
	}

	[Fact]
	public void KeyPointPathsTakeTheShortestRouteThatTheTypeMayUse() {
		KeyPoint[] p = BuildGraph();
		KeyPoint a = p[0], b = p[1], c = p[2], d = p[3], e = p[4];

		// air: straight over D; both routes are cached, the air one first
		KeyPoint.KeyPath air = a.GetPath(c, Target.Type.Air);
		Assert.Equal(new[] { a, d, c }, air.points);
		Assert.Equal(Target.Type.Air, air.type);
		Assert.Equal(20f, air.length, 3);
		Assert.Equal(2, a.GetPaths(c).Count);
		Assert.Equal(20f, a.GetPathLength(c, Target.Type.Air), 3);

		// ground: around over B, never onto D
		KeyPoint.KeyPath ground = a.GetPath(c, Target.Type.Ground);
		Assert.Equal(new[] { a, b, c }, ground.points);
		Assert.Equal(Target.Type.Ground, ground.type);
		Assert.Equal(2f * Mathf.Sqrt(200f), a.GetPathLength(c), 3);
		Assert.Equal(b, ground.GetNextPoint());
		Assert.Equal(c, ground.GetNextPoint(1));
		Assert.Null(ground.GetNextPoint(2));
		Assert.Equal(b, ground.GetPenultPoint());

		// a ground route with no air point on it is cached once
		Assert.Single(a.GetPaths(b));
		Assert.Equal(new[] { c, b }, c.GetPath(b, Target.Type.Air).points);

		// to itself: a route of one point
		Assert.Equal(new[] { a }, a.GetPath(a).points);
		Assert.Null(a.GetPath(a).GetNextPoint());

		// unreachable: no route, infinite length
		Assert.Null(a.GetPath(e));
		Assert.Null(a.GetPath(e, Target.Type.Air));
		Assert.Equal(Mathf.Infinity, a.GetPathLength(e));

		// the map's nearest point: ground elements skip the air point
		Map map = Map.Find();
		Assert.Equal(d, map.GetKeyPoint(new Vector3(11f, 0f, 1f), Target.Type.Air));
		Assert.Equal(b, map.GetKeyPoint(new Vector3(11f, 0f, 4f), Target.Type.Ground));
	}

	// ---------------------------------------------------------------- battle chance and counters

	// Wheels+Gun: 60 health, a universal gun of 10 dps, so 600 of ground and of air power.
	[Fact]
	public void BattleChanceWeighsDamageTimesHealthOfBothSides() {
		Faction player, enemy;
		AIController computer = StartAgainstComputer(out player, out enemy);
		AIData data = computer.data;

		Unit[] ours = MakeUnits(enemy, 4, 0, 0, 10f, 15f);
		List<Target> two = MakeUnits(player, 2, 0, 0, 10f, -15f).ToList<Target>();
		List<Target> four = two.Concat(MakeUnits(player, 2, 0, 0, 14f, -15f)).ToList();
		List<AISquad> squadOfTwo = new List<AISquad> { MakeSquad(computer, ours[0], ours[1]) };
		List<AISquad> squadOfFour = new List<AISquad> { MakeSquad(computer, ours) };

		Assert.Equal(0f, data.GetBattleChance(squadOfTwo, two), 3);     // even
		Assert.Equal(0.5f, data.GetBattleChance(squadOfFour, two), 3);  // twice as strong
		Assert.Equal(-0.5f, data.GetBattleChance(squadOfTwo, four), 3); // half as strong
		Assert.Equal(-1f, data.GetBattleChance(new List<AISquad>(), two), 3);
		// structures and harvesters deal no damage: any force wins against them
		List<Target> unarmed = player.elements.Where(t => !(t is Unit)).ToList();
		Assert.NotEmpty(unarmed);
		Assert.Equal(1f, data.GetBattleChance(squadOfTwo, unarmed), 3);

		// hurt units count with the health they have left
		foreach (Unit unit in ours)
			unit.SetHealthRate(0.5f);
		Assert.Equal(0f, data.GetBattleChance(squadOfFour, two), 3);

		// near a point only our units within the range count; a squad counts its units within
		// its vision (8) of its position
		ours[2].position = ours[3].position = new Vector3(-20f, 0f, 15f);
		Assert.Equal(-0.5f, data.GetBattleChance(squadOfFour, two, new Vector3(10f, 0f, 15f), 5f), 3);
		Assert.Equal(-0.5f, data.GetBattleChance(squadOfFour[0], two), 3);
	}

	// The tables: rows of weapons against platforms and of platforms against weapons; in the
	// game data platform 2 (Wings) flies and weapon 2 (Rockets) hits only what flies.
	[Fact]
	public void OptimalUnitCountersWhatTheComputerHasSeen() {
		Faction player, enemy;
		AIController computer = StartAgainstComputer(out player, out enemy);
		AIData data = computer.data;

		List<Target> fliers = MakeUnits(player, 2, 2, 0, -10f, 15f).ToList<Target>();
		List<Target> wheels = MakeUnits(player, 2, 0, 0, -10f, -15f).ToList<Target>();
		Assert.Equal(2, data.GetMostEffectiveWeapon(fliers));   // rockets against wings
		Assert.Equal(3, data.GetMostEffectiveWeapon(wheels));   // lasers against wheels
		Assert.Equal(3, data.GetMostEffectivePlatform(wheels)); // legs against guns
		bool[] gunAndCannon = { true, true, false, false };
		Assert.Equal(0, data.GetMostEffectiveWeapon(fliers, gunAndCannon)); // a cannon can't hit wings
		Assert.Equal(1, data.GetMostEffectiveWeapon(wheels, gunAndCannon));

		// with a factory, the tracks lab and the cannon lab the computer has wheels and tracks,
		// guns and cannons
		ControlPoint home = computer.mainPoint;
		MakeStructure(enemy, home, (int)Scenario.Construction.Factory);
		MakeStructure(enemy, home, (int)Scenario.Construction.TracksLab);
		MakeStructure(enemy, home, (int)Scenario.Construction.CannonLab);
		foreach (Target target in computer.targets.ToArray())
			computer.RemoveTarget(target);

		UnitConstructor.UnitParams unit = new UnitConstructor.UnitParams();
		computer.AddTarget(fliers[0]);
		computer.AddTarget(fliers[1]);
		Assert.True(computer.militaryModule.GetOptimalUnit(ref unit));
		Assert.Equal(new[] { 1, 0 }, new[] { unit.platformIndex, unit.weaponIndex }); // tracks+gun

		computer.RemoveTarget(fliers[0]);
		computer.RemoveTarget(fliers[1]);
		computer.AddTarget(wheels[0]);
		computer.AddTarget(wheels[1]);
		Assert.True(computer.militaryModule.GetOptimalUnit(ref unit));
		Assert.Equal(new[] { 1, 1 }, new[] { unit.platformIndex, unit.weaponIndex }); // tracks+cannon

		// a counter that needs a lab it hasn't got is not ordered
		foreach (Structure lab in enemy.elements.OfType<Structure>().Where(s => s.name == "TracksLab").ToArray())
			lab.Destroy();
		Assert.True(computer.militaryModule.GetOptimalUnit(ref unit));
		Assert.Equal(new[] { 0, 1 }, new[] { unit.platformIndex, unit.weaponIndex }); // wheels+cannon
	}

	// ---------------------------------------------------------------- technology

	// The technology module, with the controller stopped: what it builds next is what it asks
	// money for; a head of its order list that stands built already is passed over; with no list
	// it researches the weapon that counters the platforms it has seen.
	[Fact]
	public void TheTechnologyModuleFollowsItsOrderListAndResearchesACounter() {
		Faction player, enemy;
		AIController computer = StartAgainstComputer(out player, out enemy);
		computer.enabled = false;
		TechnologyModule technology = computer.technologyModule;
		technology.SetItensity(1f);
		enemy.SetResources(1000);

		// a depot: 75 in 4 s
		technology.SetOrderList(new List<B> { B.Supply });
		Assert.Equal(75f / 4f, technology.GetEconomicRequirement(), 3);

		technology.SetOrderList(new List<B> { B.Refinery, B.Supply });
		technology.UpdateModule();
		technology.UpdateModule();
		Assert.Contains(enemy.elements, e => e.name == "Depot");

		// wings seen: rockets, which need the rocket lab (built at the centre, the base is full)
		Map.Find().controlPoints[1].SetFaction(enemy);
		MakeStructure(enemy, computer.mainPoint, (int)Scenario.Construction.Factory);
		MakeStructure(enemy, computer.mainPoint, (int)Scenario.Construction.CannonLab);
		technology.ResetOrderList();
		foreach (Unit flier in MakeUnits(player, 2, 2, 0, -10f, 15f))
			computer.AddTarget(flier);
		technology.UpdateModule();
		Assert.Contains(enemy.elements, e => e.name == "RocketLab");
	}

	// The main point is the one with the most structures; when it is lost, a point still held
	// takes its place.
	[Fact]
	public void ALostMainPointHandsItsPlaceToAPointStillHeld() {
		Faction player, enemy;
		AIController computer = StartAgainstComputer(out player, out enemy);
		ControlPoint home = computer.mainPoint, centre = Map.Find().controlPoints[1];
		centre.SetFaction(enemy);
		foreach (Structure structure in enemy.elements.OfType<Structure>().ToArray())
			structure.Destroy();
		home.SetFaction(player);
		Assert.Equal(new[] { centre }, computer.controlPoints);
		Assert.Equal(centre, computer.mainPoint);
	}

	// ---------------------------------------------------------------- phases

	private static void AssertPhase(Phase phase, AIController computer) {
		Assert.Equal(phase.economic, computer.economicModule.intensity);
		Assert.Equal(phase.technology, computer.technologyModule.intensity);
		Assert.Equal(phase.military, computer.militaryModule.intensity);
		Assert.Equal(phase.tactical, computer.tacticModule.intensity);
		Assert.Equal(phase.tacticalMode, computer.tacticModule.mode);
	}

	// An opening of the prefabs, alone (the others differ only in their research structure): its
	// phases end on a structure, a number of units and a failed attack, and then the computer
	// steers its modules itself.
	[Fact]
	public void AnOpeningPlaysItsPhasesToTheirEndingConditions() {
		StartBattle(CustomScenario.Mode.PvE, 1);
		CustomScenario custom = (CustomScenario)ScenarioLoader.Find().scenarios[0];
		List<AIData.Opening> openings = custom.botControllerPrefabs[1].data.openings;
		AIData.Opening opening = openings[0];
		openings.RemoveAll(o => o != opening);
		Wait(0.2f);
		AIController computer = Computer(Scenario.Find().factions[1]);
		Faction enemy = computer.faction;
		List<Phase> phases = opening.phases;
		Assert.Equal(new[] { Phase.Condition.Structure, Phase.Condition.UnitsCount, Phase.Condition.AttackFailed },
			phases.Select(p => p.endingCondition));

		// Structure: another structure leaves the phase on, its own ends it
		AssertPhase(phases[0], computer);
		MakeStructure(enemy, computer.mainPoint, (int)Scenario.Construction.Depot);
		AssertPhase(phases[0], computer);
		MakeStructure(enemy, computer.mainPoint, phases[0].conditionParam);
		AssertPhase(phases[1], computer);

		// UnitsCount: the units of its squads, the first one included
		while (computer.tacticModule.GetUnitsCount() < phases[1].conditionParam - 1)
			MakeUnit(enemy, 0, 0, 18f, 0f);
		AssertPhase(phases[1], computer);
		MakeUnit(enemy, 0, 0, 18f, 0f);
		AssertPhase(phases[2], computer);

		// AttackFailed: a loss ends it when the squads, the lost unit still counted, are down to the
		// parameter
		Unit[] units = enemy.elements.OfType<Unit>().ToArray();
		int lost = 0;
		while (computer.tacticModule.GetUnitsCount() > phases[2].conditionParam) {
			units[lost++].Explose();
			Wait(1.1f);
			AssertPhase(phases[2], computer);
		}
		units[lost].Explose();
		Wait(1.1f);
		// no phase left: the modules follow the battle, an army this small keeps to its ground
		Assert.Equal(TacticalModule.Mode.Passive, computer.tacticModule.mode);
	}

	// ---------------------------------------------------------------- the opponent

	// The player's base holds out behind three turrets, so the computer plays a longer game.
	[Fact]
	public void OpponentExpandsResearchesArmsUpgradesAttacksDefendsAndRetreats() {
		Faction player, enemy;
		AIController computer = StartAgainstComputer(out player, out enemy);
		Map map = Map.Find();
		Assert.Equal("NormalAI", computer.name);
		ControlPoint playerBase = map.GetStartPoint(0), centre = map.controlPoints[1];
		while (playerBase.GetFreePlatformsCount() > 0)
			MakeStructure(player, playerBase, (int)Scenario.Construction.Turret);

		float labReady = -1f;
		Structure lab = null;
		List<KeyValuePair<float, Unit>> built = new List<KeyValuePair<float, Unit>>();
		enemy.constructor.onUnitConstructed += (c, u) => built.Add(new KeyValuePair<float, Unit>(Time.time, u));
		enemy.constructor.onStructureConstructed += (c, s) => {
			int index = c.GetStructureIndex(s);
			if (lab == null && index >= (int)Scenario.Construction.TracksLab && index != (int)Scenario.Construction.Turret) {
				lab = s;
				labReady = Time.time;
			}
		};
		int pointsWithRefineries = 0;
		bool attacked = false;
		for (int t = 0; t < 240; t++) {
			Wait(1f);
			pointsWithRefineries = Math.Max(pointsWithRefineries, computer.controlPoints.Count(
				p => p.platforms.Any(pl => pl.structure is Refinery && pl.structure.faction == enemy)));
			attacked |= enemy.elements.OfType<Unit>().Any(u => Near(u.position, playerBase.position, 8f));
			// every unit in one squad of its type, four at most
			AISquad[] squads = Squads(computer);
			foreach (Unit unit in enemy.elements.OfType<Unit>())
				Assert.Single(squads, s => s.units.Contains(unit));
			Assert.All(squads, s => Assert.True(s.units.Count <= 4 && s.units.All(u => u.type == s.type)));
		}
		Assert.True(pointsWithRefineries >= 2);
		Assert.Contains(enemy.elements, e => e is Factory && ((Structure)e).ready);
		Assert.Contains(enemy.elements, e => e is Armory && ((Structure)e).ready);
		Assert.NotNull(lab);
		Assert.True(enemy.upgradesController.weaponsUpgrade.level + enemy.upgradesController.armorsUpgrade.level >= 1);
		Assert.True(attacked);
		// after the lab it builds units with the part the lab gives
		Assert.Contains(built, b => b.Key > labReady && (b.Value.platform.requiredStructrures.Concat(b.Value.weapon.requiredStructrures)).Any(r => r.name == lab.name));

		// defends its point: intruders at the centre are met and destroyed
		Assert.False(Scenario.Find().completed);
		Assert.Equal(enemy, centre.faction);
		Unit[] intruders = MakeUnits(player, 2, 0, 0, 0f, -3f);
		bool met = false;
		for (int t = 0; t < 30 && intruders.Any(u => u.alive); t++) {
			Wait(1f);
			met |= enemy.elements.OfType<Unit>().Any(u => intruders.Any(i => i.alive && Near(u.position, i.position, 6f)));
		}
		Assert.True(met);
		Assert.All(intruders, u => Assert.False(u.alive));

		// retreats when outmatched: squads holding the centre fall back toward their base
		AISquad[] holding = Squads(computer).Where(s => s.units.Count > 0 && Near(s.position, centre.position, 6f)).ToArray();
		Assert.NotEmpty(holding);
		Unit[] army = MakeUnits(player, 8, 3, 3, -4f, -3f);
		bool retreated = false;
		for (int t = 0; t < 20 && !retreated; t++) {
			Wait(0.5f);
			retreated = holding.Any(s => s.units.Count > 0 && s.mode == AISquad.Mode.Passive && s.position.x > 10f);
		}
		Assert.True(retreated);
		Assert.All(army, u => Assert.True(u.alive));
	}

	// From the custom game screen, the difficulty tab plays its own prefab (Easy here; the modes
	// play Normal and Hard), and an idle player loses: the computer takes the base, the final
	// screen says so and the statistics follow.
	[Fact]
	public void TheDifficultyPlaysItsPrefabAndBeatsAnIdlePlayer() {
		int difficulty = 0;
		StartFromMenu(0, difficulty);
		Scenario scenario = Scenario.Find();
		Faction enemy = scenario.factions[1];
		Assert.Equal(prefabNames[difficulty], Computer(enemy).name);
		for (int t = 0; t < 300 && !scenario.completed; t++)
			Wait(1f);
		Assert.True(scenario.completed);
		Assert.Contains(Map.Find().GetStartPoint(0), Computer(enemy).controlPoints);
		AssertEnd("DEFEAT", 2);
	}

	// the final screen says how it ended, the statistics screen lists each faction, done goes back
	// to the menu
	private void AssertEnd(string message, int factions) {
		string show = Run("show");
		Assert.Contains("screen finalScreen", show);
		if (message != null)
			Assert.Contains("text finalScreen/message/labelView \"" + message + "\"", show);
		Wait(2.5f);
		show = Run("show");
		Assert.Contains("screen statisticsScreen", show);
		for (int i = 0; i < factions; i++)
			Assert.Contains("statisticsScreen/factionsFields[" + i + "]/tileLabel", show);
		Assert.DoesNotContain("statisticsScreen/factionsFields[" + factions + "]/tileLabel", show);
		Tap("statisticsScreen/buttonDone");
		Wait(3f);
		Assert.Equal("Menu", EngineLoop.sceneName);
	}

	// ---------------------------------------------------------------- modes

	// A mode with a side of two computers and a spectator's mode, from the custom game screen
	// (Normal): the sides, the spectator's HUD and its pause menu, and the match to its end.
	[Theory]
	[InlineData(CustomScenario.Mode.PvEE)]
	[InlineData(CustomScenario.Mode.EvE)]
	public void TheModeSetsItsSidesAndPlaysToItsEnd(CustomScenario.Mode mode) {
		StartFromMenu((int)mode, 1);
		Assert.Equal("Map4", EngineLoop.sceneName);
		Scenario scenario = Scenario.Find();
		List<Faction> factions = scenario.factions;
		bool spectator = mode >= CustomScenario.Mode.EvE;
		Assert.Equal(mode == CustomScenario.Mode.EvE ? 2 : 3, factions.Count);
		Faction[] computers = factions.Where(f => !f.player).ToArray();
		Assert.Equal(spectator ? factions.Count : factions.Count - 1, computers.Length);
		foreach (Faction computer in computers)
			Assert.Equal(spectator ? "HardAI" : "NormalAI", Computer(computer).name);

		// who fights whom
		foreach (Faction a in factions)
			foreach (Faction b in factions.Where(f => f != a)) {
				bool enemies = mode == CustomScenario.Mode.PvEE ? a.player || b.player : true;
				Assert.Equal(enemies, a.IsEnemy(b));
			}

		PlayerContoller controller = PlayerContoller.Find();
		string show = Run("show");
		if (spectator) {
			Assert.Contains(controller.faction, computers);
			Assert.Contains("text HUD/Spectator/label \"Spectator\"", show);
			// the pause menu stops the match and resume goes on
			Wait(10f);
			Tap("HUD/menuButton");
			Assert.Contains("screen menuScreen", Run("show"));
			string paused = State(factions);
			Wait(5f);
			Assert.Equal(paused, State(factions));
			Tap("menuScreen/resumeButton");
			Assert.DoesNotContain("screen menuScreen", Run("show"));
			Wait(5f);
			Assert.NotEqual(paused, State(factions));
		} else {
			Assert.True(controller.faction.player);
			Assert.DoesNotContain("HUD/Spectator", show);
		}

		for (int t = 0; t < 900 && !scenario.completed; t++)
			Wait(1f);
		Assert.True(scenario.completed);
		AssertEnd(spectator ? null : "DEFEAT", factions.Count);
	}

	// where everything stands and what each side has
	private static string State(List<Faction> factions) {
		return string.Join(";", factions.Select(f => f.resources + ":" + string.Join(",", f.elements.Select(e => e.position))));
	}
}
