/*
 * Builds the battle's prefabs in code from the parallel tables below. Each structure, platform and
 * weapon reads the entry at its own index in every table of its kind, so those tables must keep
 * the same length and order. Structures are made first, because weapons and platforms pick their
 * required structures out of that array and every platform takes the whole weapons array. Factions
 * builds all of this once and hands the same objects to each faction's constructor. Structures,
 * units and harvesters each get a paired avatar prefab with matching values.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle's game data, made as prefabs for each battle scene: the factions with their
/// constructor data (structures in the order of Scenario.Construction, four platforms, four
/// weapons, the unit and harvester with their avatars), upgrades, the scenarios, the rally point
/// and the cursor. Art is a blank placeholder.
/// </summary>
public static class BattleData {
	/// <summary>
	/// Each index is a Scenario.Construction value, since Structures casts the loop index to it.
	/// This array's length sets how many structures are made and must match the other structure
	/// tables and the eleven building buttons of BattleHud. These strings name the prefabs; the
	/// titles below go to Structure.title.
	/// </summary>
	public static readonly string[] structureNames = {
		"Refinery", "Factory", "Depot", "Armory", "TracksLab", "CannonLab", "Turret", "Airport", "MechLab", "RocketLab", "LaserLab"
	};
	public static readonly string[] structureTitles = {
		"Refinery", "Factory", "Supply Depot", "Armory", "Tracks Lab", "Cannon Lab", "Turret", "Airport", "Mech Lab", "Rocket Lab", "Laser Lab"
	};
	/// <summary>
	/// Read at the same index as the names: index 7, the Airport, costs 200 and takes 8.
	/// </summary>
	static readonly int[] structurePrices = { 100, 150, 75, 150, 100, 100, 100, 200, 150, 150, 200 };
	static readonly float[] structureTimes = { 5f, 6f, 4f, 6f, 6f, 6f, 5f, 8f, 8f, 8f, 8f };
	// A repair costs the price times the share of health it gives back, and a full one takes
	// health / repairSpeed seconds (Structure.Update): 5 s.
	const float STRUCTURE_HEALTH = 200f;
	const float REPAIR_SPEED = 40f;
	// Indices of the structures each one needs, ready.
	static readonly int[][] structureRequirements = {
		new int[0], new int[0], new int[0], new[] { 1 }, new[] { 1 }, new[] { 1 }, new[] { 1 }, new[] { 1 }, new[] { 4 }, new[] { 5 }, new[] { 5 }
	};

	// Platforms, in the order of the AI's tables (2 is the air platform). The last required
	// structure of a component is its own building (TechnologyModule).
	static readonly string[] platformNames = { "Wheels", "Tracks", "Wings", "Legs" };
	/// <summary>
	/// Only Wings, at index 2, is an air platform; the other three are ground platforms.
	/// </summary>
	static readonly Target.Type[] platformTypes = { Target.Type.Ground, Target.Type.Ground, Target.Type.Air, Target.Type.Ground };
	static readonly int[] platformPrices = { 50, 75, 100, 100 };
	static readonly float[] platformTimes = { 3f, 4f, 5f, 5f };
	static readonly float[] platformSupplies = { 1f, 1f, 2f, 2f };
	static readonly float[] platformSpeeds = { 4f, 3f, 5f, 2.5f };
	static readonly float[] platformHealths = { 60f, 120f, 80f, 160f };
	/// <summary>
	/// Indices into the structures array. Legs needs { 4, 8 }, the TracksLab and the MechLab, and
	/// the MechLab in turn needs the TracksLab.
	/// </summary>
	static readonly int[][] platformRequirements = { new[] { 1 }, new[] { 1, 4 }, new[] { 7 }, new[] { 4, 8 } };

	static readonly string[] weaponNames = { "Gun", "Cannon", "Rockets", "Laser" };
	static readonly UnitWeapon.Type[] weaponTypes = { UnitWeapon.Type.Universal, UnitWeapon.Type.AntiGround, UnitWeapon.Type.AntiAir, UnitWeapon.Type.AntiGround };
	static readonly int[] weaponPrices = { 25, 50, 50, 75 };
	static readonly float[] weaponTimes = { 1f, 2f, 2f, 3f };
	/// <summary>
	/// The Gun costs no supply and adds no health; every other weapon adds 1 supply.
	/// </summary>
	static readonly float[] weaponSupplies = { 0f, 1f, 1f, 1f };
	static readonly float[] weaponDps = { 10f, 20f, 25f, 30f };
	static readonly float[] weaponRanges = { 4f, 5f, 6f, 5f };
	static readonly float[] weaponHealths = { 0f, 10f, 10f, 20f };
	/// <summary>
	/// Rockets need { 1, 9 }, the Factory and the RocketLab. The Laser needs { 5, 10 }, the
	/// CannonLab and the LaserLab, and is the only weapon that does not list the Factory.
	/// </summary>
	static readonly int[][] weaponRequirements = { new[] { 1 }, new[] { 1, 5 }, new[] { 1, 9 }, new[] { 5, 10 } };

	/// <summary>
	/// Each faction starts with this much. For example, a Refinery (100) and a Factory (150) leave
	/// 50.
	/// </summary>
	public const int START_RESOURCES = 300;

	/// <summary>
	/// The scenarios by ScenarioLoader.id: 0 the custom game, 1 the campaign's (CampaignScenario),
	/// 2 the match's (MatchScenario).
	/// </summary>
	public static Scenario[] Scenarios(Material[] schemes) {
		CustomScenario custom = Make.Prefab<CustomScenario>("CustomScenario");
		custom.factionPrefabs = Factions(schemes);
		// One bot controller per difficulty, made by AiPrefabs.
		custom.botControllerPrefabs = AiPrefabs.Make();
		// The match scenario gets the custom game's faction prefabs, so both use the same objects.
		// The campaign builds its own from the colour schemes.
		return new Scenario[] { custom, CampaignScenario.Make(schemes), MatchScenario.Prefab(custom.factionPrefabs) };
	}

	/// <summary>
	/// One faction a colour of the menu's, each with the same constructor data.
	/// </summary>
	public static Faction[] Factions(Material[] schemes) {
		// This order is required: weapons and platforms take the structures array, and platforms
		// also take the weapons.
		Structure[] structures = Structures(schemes);
		UnitWeapon[] weapons = Weapons(structures);
		UnitPlatform[] platforms = Platforms(structures, weapons);
		Unit unit = UnitPrefab();
		Harvester harvester = HarvesterPrefab(schemes);

		// One faction per menu name. MenuData.factionColors needs at least as many entries,
		// because it is read at the same index.
		Faction[] factions = new Faction[MenuData.factionNames.Length];
		for (int i = 0; i < factions.Length; i++) {
			Faction faction = Make.Prefab<Faction>(MenuData.factionNames[i]);
			GameObject go = faction.gameObject;
			// Faction i takes scheme id i and menu colour i.
			faction.colorSchemeId = i;
			faction.color = MenuData.factionColors[i];
			faction.miniMapColor = MenuData.factionColors[i];
			faction.resources = START_RESOURCES;
			faction.maxSupply = 25;
			faction.baseSupply = 5;

			// Every faction's constructor points at the same unit, platform, harvester and
			// structure prefabs built above.
			faction.constructor = go.AddComponent<UnitConstructor>();
			faction.constructor.unitPrefab = unit;
			faction.constructor.platforms = platforms;
			faction.constructor.harvesterPrefab = harvester;
			faction.constructor.structures = structures;

			faction.orderController = go.AddComponent<UnitOrdersController>();
			// Five queued orders, matching the five order buttons that BattleHud puts in the
			// orders bar.
			faction.orderController.maxOrdersCount = 5;

			faction.upgradesController = go.AddComponent<UpgradesController>();
			// Upgrade builds new objects on each call, so unlike the constructor data, no two
			// factions share an upgrade.
			faction.upgradesController.weaponsUpgrade = Upgrade("Weapons");
			faction.upgradesController.armorsUpgrade = Upgrade("Armor");

			faction.statistics = go.AddComponent<FactionStatistics>();
			factions[i] = faction;
		}
		return factions;
	}

	static UpgradesController.Upgrade Upgrade(string name) {
		UpgradesController.Upgrade upgrade = new UpgradesController.Upgrade();
		upgrade.name = name;
		upgrade.levels = new List<UpgradesController.Upgrade.Level>();
		// Three levels. The loop runs over prices.Length, so times must have at least as many
		// entries: level 2 costs 200 and takes 10.
		int[] prices = { 100, 150, 200 };
		float[] times = { 5f, 8f, 10f };
		for (int i = 0; i < prices.Length; i++) {
			UpgradesController.Upgrade.Level level = new UpgradesController.Upgrade.Level();
			level.price = prices[i];
			level.time = times[i];
			upgrade.levels.Add(level);
		}
		return upgrade;
	}

	// structures

	public static Structure[] Structures(Material[] schemes) {
		// All structures and their avatars share this one view prefab, and all structures share
		// this status bar.
		StructureView view = StructureViewPrefab();
		StatusBar statusBar = StatusBarPrefab();
		Structure[] structures = new Structure[structureNames.Length];
		for (int i = 0; i < structures.Length; i++) {
			string name = structureNames[i];
			Structure structure;
			switch ((Scenario.Construction)i) {
				case Scenario.Construction.Refinery:
					Refinery refinery = Make.Prefab<Refinery>(name);
					refinery.harvesterSpawnDelay = 1f;
					refinery.harvesterRespawnDelay = 10f;
					refinery.harvesterMiningTime = 2f;
					// Harvester timing and income for the refinery, set under these field names as
					// they stand.
					refinery.harveseterIncome = 25;
					structure = refinery;
					break;
				case Scenario.Construction.Factory:
				case Scenario.Construction.Airport:
					Factory factory = Make.Prefab<Factory>(name);
					// Factory and Airport are the same class; only the Airport's factory builds
					// air units.
					factory.constructionType = i == (int)Scenario.Construction.Airport ? Target.Type.Air : Target.Type.Ground;
					factory.spawnPoint = Make.Object("spawnPoint", factory.transform).transform;
					// New units appear 2 units along the structure's local z.
					factory.spawnPoint.localPosition = new Vector3(0f, 0f, 2f);
					structure = factory;
					break;
				case Scenario.Construction.Depot:
					Supply supply = Make.Prefab<Supply>(name);
					supply.supplyResources = 5;
					structure = supply;
					break;
				case Scenario.Construction.Armory:
					structure = Make.Prefab<Armory>(name);
					// The Armory and the five labs of the default branch are marked singleton. The
					// Refinery, Factory, Airport, Depot and Turret are not.
					structure.singleton = true;
					break;
				case Scenario.Construction.Turret:
					Turret turret = Make.Prefab<Turret>(name);
					turret.weapon = TurretWeapon(turret.transform);
					structure = turret;
					break;
				default:
					structure = Make.Prefab<Structure>(name);
					structure.singleton = true;
					break;
			}
			// SetStructure gives each structure a fresh, empty requirement list, which the second
			// loop below then fills.
			SetStructure(structure, i, view, statusBar);
			structure.avatar = StructureAvatarPrefab(i, view);
			structures[i] = structure;
		}
		// This runs only after every structure exists, so a requirement may point at any index,
		// earlier or later in the table.
		for (int i = 0; i < structures.Length; i++)
			foreach (int required in structureRequirements[i])
				structures[i].requiredStructrures.Add(structures[required]);
		return structures;
	}

	/// <summary>
	/// Values shared by every structure and avatar. Only the title, price and time vary by index.
	/// </summary>
	static void SetStructure(Structure structure, int index, StructureView view, StatusBar statusBar) {
		structure.title = structureTitles[index];
		structure.price = structurePrices[index];
		structure.constructionTime = structureTimes[index];
		structure.health = STRUCTURE_HEALTH;
		structure.type = Target.Type.Ground;
		structure.attackPriority = 1;
		structure.bound = 1.5f;
		structure.priority = 1;
		structure.refundPriceRate = 0.75f;
		structure.repairSpeed = REPAIR_SPEED;
		structure.viewPrefab = view;
		structure.statusBarPrefab = statusBar;
		structure.requiredStructrures = new List<Structure>();
	}

	/// <summary>
	/// The mirror of a structure in a match over the network: the same name and values.
	/// </summary>
	static StructureAvatar StructureAvatarPrefab(int index, StructureView view) {
		StructureAvatar avatar;
		// Only the turret's avatar gets its own weapon, built the same way as the turret's.
		if (index == (int)Scenario.Construction.Turret) {
			TurretAvatar turret = Make.Prefab<TurretAvatar>(structureNames[index]);
			turret.weapon = TurretWeapon(turret.transform);
			avatar = turret;
		} else {
			avatar = Make.Prefab<StructureAvatar>(structureNames[index]);
		}
		// The avatar is given a null status bar, unlike the structure itself.
		SetStructure(avatar, index, view, null);
		return avatar;
	}

	static UnitWeapon TurretWeapon(Transform turret) {
		// A child object on the turret that is never offered as a unit component, so its
		// requirement list stays empty.
		UnitWeapon weapon = Make.Component<UnitWeapon>("weapon", turret);
		weapon.type = UnitWeapon.Type.Universal;
		weapon.dps = 20f;
		weapon.range = 6f;
		weapon.reloadTime = 1f;
		weapon.requiredStructrures = new List<Structure>();
		return weapon;
	}

	/// <summary>
	/// Two stages (0 under construction, 1 built), the points the construction lasers work on and
	/// the fog tracker.
	/// </summary>
	static StructureView StructureViewPrefab() {
		StructureView view = Make.Prefab<StructureView>("StructureView");
		view.constructionVertices = new[] { new Vector3(-0.5f, 1f, -0.5f), new Vector3(0.5f, 1f, 0.5f), new Vector3(0f, 1.5f, 0f) };
		// Stage 0 is the view while the structure is under construction and stage 1 once it is
		// built.
		view.stages = new[] { Make.Object("stages[0]", view.transform), Make.Object("stages[1]", view.transform) };
		view.fogTracker = Make.Component<StructureFogTracker>("fogTracker", view.transform);
		return view;
	}

	static StatusBar StatusBarPrefab() {
		StatusBar bar = Make.Prefab<StatusBar>("StatusBar");
		bar.transform.localPosition = new Vector3(0f, 2f, 0f);
		bar.viewTransform = Make.Object("viewTransform", bar.transform).transform;
		bar.selection = Make.Component<UICursor>("selection", bar.viewTransform);
		// Two bars, both placed under viewTransform, which sits 2 units above the structure's
		// origin.
		bar.progressBars = new[] {
			Make.Component<UIProgressBar>("progressBars[0]", bar.viewTransform),
			Make.Component<UIProgressBar>("progressBars[1]", bar.viewTransform)
		};
		return bar;
	}

	// units

	static UnitWeapon[] Weapons(Structure[] structures) {
		UnitWeapon[] weapons = new UnitWeapon[weaponNames.Length];
		for (int i = 0; i < weapons.Length; i++) {
			UnitWeapon weapon = Make.Prefab<UnitWeapon>(weaponNames[i]);
			// componentIndex is the weapon's position in this array, the same index that every
			// weapon table uses.
			weapon.componentIndex = i;
			weapon.type = weaponTypes[i];
			weapon.price = weaponPrices[i];
			weapon.constructionTime = weaponTimes[i];
			weapon.supply = weaponSupplies[i];
			weapon.health = weaponHealths[i];
			weapon.dps = weaponDps[i];
			weapon.range = weaponRanges[i];
			weapon.reloadTime = 1f;
			weapon.requiredStructrures = Required(structures, weaponRequirements[i]);
			weapons[i] = weapon;
		}
		return weapons;
	}

	static UnitPlatform[] Platforms(Structure[] structures, UnitWeapon[] weapons) {
		UnitPlatform[] platforms = new UnitPlatform[platformNames.Length];
		for (int i = 0; i < platforms.Length; i++) {
			UnitPlatform platform = Make.Prefab<UnitPlatform>(platformNames[i]);
			platform.componentIndex = i;
			platform.type = platformTypes[i];
			platform.price = platformPrices[i];
			platform.constructionTime = platformTimes[i];
			platform.supply = platformSupplies[i];
			platform.speed = platformSpeeds[i];
			platform.health = platformHealths[i];
			platform.requiredStructrures = Required(structures, platformRequirements[i]);
			// Every platform gets the same weapons array.
			platform.weapons = weapons;
			platforms[i] = platform;
		}
		return platforms;
	}

	/// <summary>
	/// Turns an index row into structure references. For Tracks, { 1, 4 } gives the Factory and the
	/// TracksLab.
	/// </summary>
	static List<Structure> Required(Structure[] structures, int[] indices) {
		List<Structure> list = new List<Structure>();
		foreach (int index in indices)
			list.Add(structures[index]);
		return list;
	}

	/// <summary>
	/// A new agent prefab on every call, so each mover and avatar gets its own.
	/// </summary>
	static GameObject AgentPrefab() {
		NavMeshAgent agent = Make.Prefab<NavMeshAgent>("navMeshAgent");
		agent.speed = 3.5f;
		return agent.gameObject;
	}

	/// <summary>
	/// A child object on the target that clears fog within the given range: 8 for units and 5 for
	/// harvesters.
	/// </summary>
	static TargetFogController FogController(Target target, float range) {
		TargetFogController fog = Make.Component<TargetFogController>("fogController", target.transform);
		fog.target = target;
		fog.dispellRange = range;
		return fog;
	}

	static Unit UnitPrefab() {
		Unit unit = Make.Prefab<Unit>("Unit");
		unit.bound = 0.75f;
		unit.priority = 2;
		unit.movable = true;
		unit.attackPriority = 2;
		unit.movement = unit.gameObject.AddComponent<NavMeshMovement>();
		unit.movement.navMeshAgentPrefab = AgentPrefab();
		// A curve that stays at 0 from start to end.
		unit.movement.jumpingAnimationCurve = AnimationCurve.Linear(0f, 0f, 1f, 0f);
		unit.fogController = FogController(unit, 8f);

		// The avatar repeats the unit's name, bound and priorities but moves by AvatarMovement,
		// and movable is not set on it.
		UnitAvatar avatar = Make.Prefab<UnitAvatar>("Unit");
		avatar.bound = 0.75f;
		avatar.priority = 2;
		avatar.attackPriority = 2;
		avatar.movement = AvatarMovement(avatar);
		avatar.fogController = FogController(avatar, 8f);
		unit.avatar = avatar;
		return unit;
	}

	static AvatarMovement AvatarMovement(Target target) {
		AvatarMovement movement = target.gameObject.AddComponent<AvatarMovement>();
		movement.agentPrefab = AgentPrefab();
		movement.jumpingAnimationCurve = AnimationCurve.Linear(0f, 0f, 1f, 0f);
		return movement;
	}

	static Harvester HarvesterPrefab(Material[] schemes) {
		HarvesterExplosionEffect explosion = Make.Prefab<HarvesterExplosionEffect>("HarvesterExplosion");
		// The explosion has no particle elements. The same explosion object goes to the
		// harvester's view and to the avatar's view.
		explosion.elements = new ExplosionParticleSystem[0];
		explosion.colorSchemes = schemes;

		Harvester harvester = Make.Prefab<Harvester>("Harvester");
		harvester.type = Target.Type.Ground;
		harvester.health = 80f;
		harvester.bound = 0.75f;
		harvester.priority = 2;
		harvester.center = new Vector3(0f, 0.5f, 0f);
		harvester.uploadTime = 1f;
		harvester.movement = harvester.gameObject.AddComponent<NavMeshMovement>();
		harvester.movement.navMeshAgentPrefab = AgentPrefab();
		harvester.movement.jumpingAnimationCurve = AnimationCurve.Linear(0f, 0f, 1f, 0f);
		harvester.view = HarvesterView(harvester.transform, schemes, explosion);
		harvester.fogController = FogController(harvester, 5f);

		HarvesterAvatar avatar = Make.Prefab<HarvesterAvatar>("Harvester");
		avatar.health = 80f;
		avatar.bound = 0.75f;
		avatar.priority = 2;
		// The avatar takes the harvester's centre, so both stay at 0.5 up.
		avatar.center = harvester.center;
		avatar.avatarMovement = AvatarMovement(avatar);
		avatar.view = HarvesterView(avatar.transform, schemes, explosion);
		avatar.fogController = FogController(avatar, 5f);
		harvester.avatar = avatar;
		return harvester;
	}

	/// <summary>
	/// Called twice, once for the harvester and once for its avatar. Each call builds a separate
	/// child tree under the parent it is given.
	/// </summary>
	static HarvesterView HarvesterView(Transform parent, Material[] schemes, HarvesterExplosionEffect explosion) {
		HarvesterView view = Make.Component<HarvesterView>("view", parent);
		Transform t = view.transform;
		view.mainRenderer = view.gameObject.AddComponent<MeshRenderer>();
		view.colorSchemes = schemes;
		view.miniMapRenderer = Make.Component<MeshRenderer>("miniMapRenderer", t);
		view.miniMapColorSchemes = schemes;
		// Only the main renderer is listed; the mini map renderer is a separate child.
		view.renderers = new Renderer[] { view.mainRenderer };
		view.audioSource = view.gameObject.AddComponent<AudioSource>();
		view.toolsTransform = Make.Object("toolsTransform", t).transform;
		view.shadowTransform = Make.Object("shadowTransform", t).transform;
		view.animationTime = 0.5f;
		view.explosionEffect = explosion;

		// The laser hangs under toolsTransform, so it follows that transform rather than the
		// view's root.
		HarvesterLaser laser = Make.Component<HarvesterLaser>("laser", view.toolsTransform);
		laser.rayElement = Make.Component<AObject>("rayElement", laser.transform);
		laser.rayScaleAnimationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		laser.rayScaleVector = new Vector3(0f, 0f, 1f);
		laser.effect = laser.gameObject.AddComponent<ParticleSystem>();
		laser.audioSource = laser.gameObject.AddComponent<AudioSource>();
		view.laser = laser;
		view.crystal = Make.Component<HarvesterCrystal>("crystal", t);
		return view;
	}

	// the player's markers

	public static RallyPoint RallyPointPrefab(Material[] schemes) {
		RallyPoint rallyPoint = Make.Prefab<RallyPoint>("RallyPoint");
		rallyPoint.bound = 1f;
		// Below the units (2): new units gather within 2 of the rally point, and a unit standing on
		// it must take the tap that selects it.
		rallyPoint.priority = 1;
		rallyPoint.movable = true;
		rallyPoint.radius = 2f;
		rallyPoint.rallyPointRenderer = rallyPoint.gameObject.AddComponent<MeshRenderer>();
		rallyPoint.colorSchemes = schemes;
		rallyPoint.selection = Make.Component<UICursor>("selection", rallyPoint.transform);
		rallyPoint.animationElement = Make.Object("animationElement", rallyPoint.transform).transform;
		rallyPoint.animationTime = 0.5f;
		// Goes from 1 down to 0 over the 0.5 s animation, along Vector3.up.
		rallyPoint.animationCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
		rallyPoint.animationVector = Vector3.up;
		return rallyPoint;
	}

	public static PlayerCursor PlayerCursorPrefab() {
		PlayerCursor cursor = Make.Prefab<PlayerCursor>("PlayerCursor");
		cursor.pointCursor = Make.Component<UICursor>("pointCursor", cursor.transform);
		// The point cursor's curve grows from 1 to 2 while the fade curve falls from 1 to 0.
		cursor.pointCursorAnimationCurve = AnimationCurve.Linear(0f, 1f, 1f, 2f);
		cursor.pointCursorFadeCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
		cursor.line = Make.Component<UILine>("line", cursor.transform);
		cursor.linePointRenderer = cursor.gameObject.AddComponent<MeshRenderer>();
		cursor.pointerOffset = 0.5f;
		cursor.animationTime = 0.5f;
		return cursor;
	}
}
