using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene "Tutorial": the two-player battle map of BattleScenes (the player's base west, a
/// neutral point in the middle, the enemy's base east) with no ScenarioLoader. A Tutorial scenario
/// stands in the scene itself, with the tutorial opponent, its stages, the pointer, and the task
/// messenger on the HUD.
/// The stages run in the only order that can be played: a player starts with no unit, and a point
/// is captured by units standing on it, so the units come before the selection and the capture.
/// </summary>
public static class TutorialScene {
	public const int PLAYER_POINT = 0;
	public const int CAPTURE_POINT = 1;
	public const int ENEMY_POINT = 2;
	public const int UNITS_COUNT = 3;

	// Everything but the refinery, the factory and the supply depot.
	static readonly int[] unavailableStructures = { 3, 4, 5, 6, 7, 8, 9, 10 };

	public static void Build() {
		Material[] schemes = MenuData.ColorSchemes();
		DynamicCamera dynamicCamera;
		Map map = BattleScenes.World(BattleScenes.map2Size, BattleScenes.Map2Points(), new[] { PLAYER_POINT, ENEMY_POINT }, BattleScenes.map2Links, schemes, out dynamicCamera);
		BattleScenes.Player(dynamicCamera, schemes);
		HUD hud = BattleScenes.Hud(dynamicCamera);
		Messenger(hud.transform);

		// Last, so that its Start runs after every other Start of the scene, as a scenario that
		// a loader makes would.
		Tutorial tutorial = Make.Component<Tutorial>("tutorial");
		tutorial.factionPrefabs = BattleData.Factions(schemes);
		tutorial.enemyController = Make.Component<AITutorialController>("enemyController", tutorial.transform);
		tutorial.unavailableStructures = unavailableStructures;
		tutorial.pointer = Pointer(tutorial.transform);
		tutorial.stages = Stages(tutorial, map.controlPoints[CAPTURE_POINT]);
	}

	static List<TutorialStage> Stages(Tutorial tutorial, ControlPoint capturePoint) {
		List<TutorialStage> stages = new List<TutorialStage>();

		StructureTutorialStage structure = Stage<StructureTutorialStage>(tutorial, stages, "Tap a free platform of your base and build a Factory");
		structure.structureIndex = (int)Scenario.Construction.Factory;

		UnitsTutorialStage units = Stage<UnitsTutorialStage>(tutorial, stages, "Tap Units and build {0}");
		units.unitsCount = UNITS_COUNT;

		Stage<SelectionTutorialStage>(tutorial, stages, "Double-tap a unit to select its group");

		CaptureTutorialStage capture = Stage<CaptureTutorialStage>(tutorial, stages, "Move your units to the beacon to capture the point");
		capture.controlPoint = capturePoint;

		DestroyTutorialStage destroy = Stage<DestroyTutorialStage>(tutorial, stages, "Destroy the enemy base");
		destroy.pointerColor = Color.red;
		return stages;
	}

	static T Stage<T>(Tutorial tutorial, List<TutorialStage> stages, string description) where T : TutorialStage {
		T stage = Make.Component<T>("stages[" + stages.Count + "]", tutorial.transform);
		stage.description = description;
		stage.tutorial = tutorial;
		stages.Add(stage);
		return stage;
	}

	/// <summary>
	/// Hidden until a stage points somewhere.
	/// </summary>
	static TutorialPointer Pointer(Transform parent) {
		TutorialPointer pointer = Make.Component<TutorialPointer>("pointer", parent);
		pointer.cursor = Make.Component<UICursor>("cursor", pointer.transform);
		pointer.marker = Make.Component<UICursor>("marker", pointer.transform);
		pointer.cursorAnimationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		pointer.markerAnimationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		pointer.fadeAnimationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		pointer.gameObject.SetActive(false);
		return pointer;
	}

	/// <summary>
	/// The task line at the top of the HUD, under the order bar: a label with an icon at its left
	/// and a background behind both.
	/// </summary>
	static void Messenger(Transform hud) {
		UITutorialMessenger messenger = Make.Component<UITutorialMessenger>("messenger", hud);
		messenger.transform.localPosition = new Vector3(0f, Screen.height / 2f - 200f, 0f);

		UITaskMessage message = Make.Component<UITaskMessage>("message", messenger.transform);
		message.labelView = Make.Component<UIText>("labelView", message.transform);
		message.textRenderer = message.labelView.gameObject.AddComponent<UITextRenderer>();
		message.textRenderer.characterWidth = 12f;
		message.backgroundView = Make.Component<UIView>("backgroundView", message.transform);
		message.backgroundEditor = message.backgroundView.gameObject.AddComponent<PlaneNineEditor>();
		message.backgroundEditor.size = new Vector2(400f, 50f);
		message.iconView = Make.Component<UIView>("iconView", message.transform);
		message.borderOffset = 10f;
		message.iconSize = 32f;
		message.iconOffset = 10f;
		message.fadeAnimationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		message.animationTime = 0.5f;
		// Shown, with its parts hidden until the first task (its state starts Hidden).
		message.show = true;
		messenger.message = message;
	}
}
