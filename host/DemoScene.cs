using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene "Demo", a screenshot rig that no code loads: the two-player battle map of
/// BattleScenes (the player west, a neutral point in the middle, the enemy east) with no
/// ScenarioLoader. A DemoScenario stages the player's base with a refinery, a factory under
/// construction, the middle point, a queued order and two units (one selected, one attacking a
/// dummy target), the enemy's base with a turret and a unit near a fog dispeller, then opens the
/// constructor screen and freezes time.
/// </summary>
public static class DemoScene {
	public const int PLAYER_POINT = 0;
	public const int MIDDLE_POINT = 1;
	public const int ENEMY_POINT = 2;

	public static void Build() {
		Material[] schemes = MenuData.ColorSchemes();
		DynamicCamera dynamicCamera;
		Map map = BattleScenes.World(BattleScenes.map2Size, BattleScenes.Map2Points(), new[] { PLAYER_POINT, ENEMY_POINT }, BattleScenes.map2Links, schemes, out dynamicCamera);

		PlayerContoller player = Make.Component<PlayerContoller>("playerController");
		player.dynamicCamera = dynamicCamera;

		HUD hud = BattleScenes.Hud(dynamicCamera);

		Faction[] factions = BattleData.Factions(schemes);
		ControlPoint[] controlPoints = map.controlPoints;

		// Last, so that its Start runs after every other Start of the scene.
		DemoScenario demo = Make.Component<DemoScenario>("demoScenario");
		Transform t = demo.transform;
		demo.resources = 475;
		demo.limit = 7;
		demo.maxLimit = 15;
		demo.selectionUnitsCount = 2;
		demo.selectionUnitPlatform = 1;
		demo.selectionUnitWeapon = 1;
		demo.snapshotDelya = 2f;
		demo.screen = DemoScenario.DemoScreen.Constructor;
		demo.screenLocation = Make.Object("screenLocation", t).transform;
		demo.screenLocation.position = new Vector3(-8f, 0f, 0f);

		DemoTarget dummy = Make.Component<DemoTarget>("demoTarget", t);
		dummy.position = new Vector3(4f, 0f, 3f);
		dummy.bound = 1f;

		demo.playerSettings = new DemoScenario.Setting();
		demo.playerSettings.faction = factions[0];
		demo.playerSettings.controlPoint = controlPoints[PLAYER_POINT];
		demo.playerSettings.elements = new List<DemoElement> {
			Construction("playerSettings.elements[0]", t, controlPoints[PLAYER_POINT].platforms[0], Scenario.Construction.Refinery, true),
			Construction("playerSettings.elements[1]", t, controlPoints[PLAYER_POINT].platforms[1], Scenario.Construction.Factory, false),
			Point("playerSettings.elements[2]", t, controlPoints[MIDDLE_POINT]),
			Order("playerSettings.elements[3]", t, 1, 1),
			Unit("playerSettings.elements[4]", t, new Vector3(-2f, 0f, 2f), 1, 1, 0.6f, true, null),
			Unit("playerSettings.elements[5]", t, new Vector3(0f, 0f, 3f), 0, 0, 1f, true, dummy)
		};

		demo.enableEnemy = true;
		demo.enemySettings = new DemoScenario.Setting();
		demo.enemySettings.faction = factions[1];
		demo.enemySettings.controlPoint = controlPoints[ENEMY_POINT];
		demo.enemySettings.elements = new List<DemoElement> {
			Construction("enemySettings.elements[0]", t, controlPoints[ENEMY_POINT].platforms[0], Scenario.Construction.Turret, true),
			Unit("enemySettings.elements[1]", t, new Vector3(8f, 0f, 0f), 0, 0, 0.4f, false, null)
		};

		// Clears the fog over the enemy's unit, so it shows in the frame.
		DemoFogDispeller dispeller = Make.Component<DemoFogDispeller>("demoFogDispeller", t);
		dispeller.position = new Vector3(8f, 0f, 0f);
		dispeller.dispellRange = 6f;
	}

	static DemoConstruction Construction(string name, Transform parent, Platform platform, Scenario.Construction index, bool forced) {
		DemoConstruction construction = Make.Component<DemoConstruction>(name, parent);
		construction.platform = platform;
		construction.structureIndex = (int)index;
		construction.forced = forced;
		return construction;
	}

	static DemoControlPoint Point(string name, Transform parent, ControlPoint controlPoint) {
		DemoControlPoint point = Make.Component<DemoControlPoint>(name, parent);
		point.controlPoint = controlPoint;
		return point;
	}

	static DemoOrder Order(string name, Transform parent, int platform, int weapon) {
		DemoOrder order = Make.Component<DemoOrder>(name, parent);
		order.type = Target.Type.Ground;
		order.platform = platform;
		order.weapon = weapon;
		return order;
	}

	static DemoUnit Unit(string name, Transform parent, Vector3 position, int platform, int weapon, float healthRate, bool selected, Target target) {
		DemoUnit unit = Make.Component<DemoUnit>(name, parent);
		unit.transform.position = position;
		unit.platform = platform;
		unit.weapon = weapon;
		unit.healthRate = healthRate;
		unit.selected = selected;
		unit.target = target;
		return unit;
	}
}
