/*
 * Builds the battle UI tree in code and returns the HUD. Build first stores half the screen size
 * in two static fields that every placement reads, so these must be set before any Make helper
 * runs. It then sets up an orthographic UI camera and creates the HUD and each screen under the
 * root in turn. Buttons get depth 0 on the HUD, SCREEN_DEPTH on the screens and MENU_DEPTH on the
 * pause and statistics screens. Small helpers (Place, Text, Button, Tab, Param, Message) build and
 * position the repeated pieces.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle's UI, built in code: the root controller with its UI camera, the HUD with its bars and
/// buttons, the screens the HUD opens, and the loading, waiting, info and fade screens. Art is a
/// blank placeholder. Every screen is a child of the root, beside the others (showing one hides the
/// others), and the HUD's screens are named after the HUD fields that hold them. Positions are in UI
/// units, one to a screen pixel, (0, 0) at the middle of the screen.
/// </summary>
public static class BattleHud {
	/// <summary>
	/// Used both as the HUD's view name and as the name of the object that holds the spectator
	/// label, so the two stay equal.
	/// </summary>
	private const string SPECTATOR = "Spectator";
	private const int SCREEN_DEPTH = 10;
	private const int MENU_DEPTH = 20;

	// Half the screen's width and height: the HUD's corners.
	private static float right;
	private static float top;

	public static HUD Build() {
		// Read from Screen once per Build; all later offsets come from these two values.
		right = Screen.width / 2f;
		top = Screen.height / 2f;

		UIStatesController root = Make.Component<UIStatesController>("UI");
		Camera uiCamera = Make.Component<Camera>("uiCamera", root.transform);
		uiCamera.orthographic = true;
		// The orthographic size is half the visible height, so setting it to top makes the view
		// span exactly the screen's height in UI units.
		uiCamera.orthographicSize = top;
		// The camera sits 100 units back on z, while Place keeps every element at z 0.
		uiCamera.transform.localPosition = new Vector3(0f, 0f, -100f);
		root.uiCamera = uiCamera;

		Transform parent = root.transform;
		HUD hud = MakeHud(parent);
		hud.buildingScreen = MakeBuildingScreen(parent);
		hud.constructorScreen = MakeConstructorScreen(parent);
		hud.structureScreen = MakeStructureScreen(parent);
		hud.upgradesScreen = MakeUpgradesScreen(parent);
		hud.menuScreen = MakeMenuScreen(parent);
		hud.statisticsScreen = MakeStatisticsScreen(parent);
		hud.finalScreen = MakeFinalScreen(parent);
		MenuScene.BuildLoadingScreen(parent);
		MenuScene.BuildWaitingScreen(parent);
		MenuScene.BuildInfoScreen(parent);
		Make.Component<FadeScreen>("FadeScreen", parent);
		return hud;
	}

	private static HUD MakeHud(Transform parent) {
		HUD hud = Make.Component<HUD>("HUD", parent);
		Transform t = hud.transform;
		hud.views = new string[] { SPECTATOR };
		hud.hudMaterial = new Material(Shader.Find("Unlit/Color"));
		hud.hudMaterial.name = "hudMaterial";

		// Under the HUD, so the map gets the touches that no HUD button takes while the HUD shows.
		hud.elementController = Make.Component<InteractiveElementController>("elementController", t);

		hud.resourcesBar = Make.Component<ResourcesBar>("resourcesBar", t);
		// The bar's centre is 100 from the left edge and 40 from the top, with its two labels 15
		// above and 15 below that centre.
		Place(hud.resourcesBar, -right + 100f, top - 40f);
		hud.resourcesBar.resourcesLabel = Text("resourcesLabel", hud.resourcesBar.transform, 0f, 15f, "");
		hud.resourcesBar.supplyLabel = Text("supplyLabel", hud.resourcesBar.transform, 0f, -15f, "");

		// Centre at right - 70 with width 120, so its right edge is 10 from the screen edge;
		// centre at top - 35 with height 50, so its top edge is 10 from the top.
		hud.menuButton = Button<UIButtonView>("menuButton", t, right - 70f, top - 35f, 120f, 50f, "Menu", 0);

		// Order buttons wait at the slots they would take in a full queue; the bar moves them.
		OrdersBar orderBar = Make.Component<OrdersBar>("orderBar", t);
		Place(orderBar, 0f, top - 60f);
		orderBar.buttonsOffset = 100f;
		orderBar.backgroundEditor = Make.Component<PlaneTreeEditor>("backgroundEditor", orderBar.transform);
		// Five buttons 80 wide span -240 to 240, so the 520-wide background leaves 20 on each
		// side.
		orderBar.backgroundEditor.size = new Vector2(520f, 100f);
		orderBar.orderButtons = new UIButton[5];
		for (int i = 0; i < orderBar.orderButtons.Length; i++) {
			// x = (i - 2) * 100 puts the five buttons at -200, -100, 0, 100 and 200.
			UIButton button = Button<UIOrderButtonView>("orderButtons[" + i + "]", orderBar.transform, (i - 2) * orderBar.buttonsOffset, 0f, 80f, 80f, "", 0);
			((UIOrderButtonView)button.view).progressBar = Make.Component<UIProgressBar>("progressBar", button.transform);
			// Every order button starts disabled.
			button.disable = true;
			orderBar.orderButtons[i] = button;
		}
		hud.orderBar = orderBar;

		UINotificationBar notificationBar = Make.Component<UINotificationBar>("notificationBar", t);
		Place(notificationBar, 0f, top - 140f);
		notificationBar.messageOffset = new Vector3(0f, -40f, 0f);
		notificationBar.messages = new List<UINotificationMessage>();
		for (int i = 0; i < 3; i++) {
			UINotificationMessage message = Make.Component<UINotificationMessage>("messages[" + i + "]", notificationBar.transform);
			message.labelView = Text("labelView", message.transform, 0f, 0f, "");
			message.backgroundView = Make.Component<UIView>("backgroundView", message.transform);
			message.smooth = 1f;
			// Stays fully visible until 80% of the curve, then falls to 0 at its end.
			message.fadeAnimationCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.8f, 1f), new Keyframe(1f, 0f));
			// All three message objects start inactive.
			message.gameObject.SetActive(false);
			notificationBar.messages.Add(message);
		}
		hud.notificationBar = notificationBar;

		hud.miniMapController = Make.Component<UIMiniMapController>("miniMapController", t);
		hud.miniMapController.size = new Vector2(200f, 200f);
		// Centre 110 from the bottom-left corner with a half size of 100, leaving a 10 margin.
		Place(hud.miniMapController, -right + 110f, -top + 110f);

		// Spans -right + 230 to -right + 350, just past the mini map's right edge at -right + 210.
		hud.selectionButton = Button<UISelectionButtonView>("selectionButton", t, -right + 290f, -top + 50f, 120f, 80f, "All", 0);
		hud.rallyPointButton = Button<UIButtonView>("rallyPointButton", t, right - 250f, -top + 50f, 120f, 80f, "Rally point", 0);
		hud.constructorButton = Button<UIButtonView>("constructorButton", t, right - 100f, -top + 50f, 160f, 80f, "Units", 0);
		// Same x as the Units button, 100 higher.
		hud.upgradesButton = Button<UIButtonView>("upgradesButton", t, right - 100f, -top + 150f, 160f, 80f, "Upgrades", 0);

		// What only a spectator sees; the menu button and the mini map stay for both.
		GameObject spectator = Make.Object(SPECTATOR, t);
		Text("label", spectator.transform, 0f, top - 100f, "Spectator");
		// Hidden at start.
		spectator.SetActive(false);
		return hud;
	}

	private static BuildingScreen MakeBuildingScreen(Transform parent) {
		BuildingScreen screen = Make.Component<BuildingScreen>("buildingScreen", parent);
		Transform t = screen.transform;
		screen.buildingsButtons = new List<UIButton>();
		// One button per structure index of Scenario.Construction, four to a row.
		for (int i = 0; i < 11; i++) {
			// Four columns at x = -345, -115, 115, 345 and rows at y = 200, 80, -40. Button 10
			// lands in column 2 of row 2, at (115, -40). The count of 11 matches BattleData's
			// eleven structures.
			UIButton button = Button<UIStructureButtonView>("buildingsButtons[" + i + "]", t, -345f + 230f * (i % 4), 200f - 120f * (i / 4), 200f, 100f, "", SCREEN_DEPTH);
			UIStructureButtonView view = (UIStructureButtonView)button.view;
			view.priceLabel = Text("priceLabel", button.transform, 0f, -30f, "");
			// The lock shows while the structure can't be built: locked for good or a requirement missing.
			view.lockView = Make.Component<UIView>("lockView", button.transform);
			Text("label", view.lockView.transform, 0f, 25f, "Locked");
			// The lock starts hidden.
			view.lockView.show = false;
			screen.buildingsButtons.Add(button);
		}
		screen.closeButton = Button<UIButtonView>("closeButton", t, 0f, -300f, 200f, 60f, "Close", SCREEN_DEPTH);
		return screen;
	}

	private static ConstructorScreen MakeConstructorScreen(Transform parent) {
		ConstructorScreen screen = Make.Component<ConstructorScreen>("constructorScreen", parent);
		Transform t = screen.transform;
		screen.platformButtons = new List<UITabButton>();
		screen.weaponButtons = new List<UITabButton>();
		// Four platform tabs in the column at x -400 and four weapon tabs at x -220, each at y
		// 180, 100, 20, -60, matching BattleData's four platforms and four weapons.
		for (int i = 0; i < 4; i++) {
			screen.platformButtons.Add(Tab("platformButtons[" + i + "]", t, -400f, 180f - 80f * i));
		}
		for (int i = 0; i < 4; i++) {
			screen.weaponButtons.Add(Tab("weaponButtons[" + i + "]", t, -220f, 180f - 80f * i));
		}

		UnitParamsView paramsView = Make.Component<UnitParamsView>("unitParamsView", t);
		// Six parameter rows 40 apart, from y 100 down to -100.
		Place(paramsView, 250f, 120f);
		paramsView.damageParam = Param("damageParam", paramsView.transform, 100f);
		paramsView.typeParam = Param("typeParam", paramsView.transform, 60f);
		paramsView.armorParam = Param("armorParam", paramsView.transform, 20f);
		paramsView.speedParam = Param("speedParam", paramsView.transform, -20f);
		paramsView.supplyParam = Param("supplyParam", paramsView.transform, -60f);
		paramsView.timeParam = Param("timeParam", paramsView.transform, -100f);
		screen.unitParamsView = paramsView;

		RequiredMessage required = Make.Component<RequiredMessage>("requiredMessage", t);
		Place(required, 250f, -170f);
		required.headerView = Make.Component<UIContainer>("headerView", required.transform);
		Text("label", required.headerView.transform, 0f, 0f, "Required:");
		required.backgroundView = Make.Component<UIView>("backgroundView", required.transform);
		required.backgroundEditor = Make.Component<PlaneNineEditor>("backgroundEditor", required.transform);
		required.backgroundEditor.size = new Vector2(300f, 100f);
		required.headerHeight = 30f;
		required.borderOffset = 10f;
		required.elementOffset = 30f;
		// Four requirement lines, laid out by the message from headerHeight, borderOffset and
		// elementOffset.
		required.elementLabels = new UIText[4];
		for (int i = 0; i < required.elementLabels.Length; i++) {
			required.elementLabels[i] = Text("elementLabels[" + i + "]", required.transform, 0f, 0f, "");
		}
		// Hidden at start.
		required.Hide();
		screen.requiredMessage = required;

		// Same spot as the required message.
		screen.informationMessage = Message("informationMessage", t, 250f, -170f);
		// 256 x 256 with a 16-bit depth buffer, the same size the structure screen uses.
		screen.unitIconTexture = new RenderTexture(256, 256, 16);
		// Built with an empty caption.
		screen.constructButton = Button<UIButtonView>("constructButton", t, 250f, -290f, 200f, 60f, "", SCREEN_DEPTH);
		screen.closeButton = Button<UIButtonView>("closeButton", t, -310f, -290f, 200f, 60f, "Close", SCREEN_DEPTH);
		return screen;
	}

	private static StructureScreen MakeStructureScreen(Transform parent) {
		StructureScreen screen = Make.Component<StructureScreen>("structureScreen", parent);
		Transform t = screen.transform;
		screen.headerLabel = Text("headerLabel", t, 0f, 150f, "");
		screen.statusLabel = Text("statusLabel", t, 0f, 90f, "");
		screen.iconTexture = new RenderTexture(256, 256, 16);
		// Three buttons on one row, 250 apart.
		screen.removeButton = Button<UIButtonView>("removeButton", t, -250f, -200f, 200f, 60f, "Remove", SCREEN_DEPTH);
		screen.repairButton = Button<UIButtonView>("repairButton", t, 0f, -200f, 200f, 60f, "Repair", SCREEN_DEPTH);
		screen.closeButton = Button<UIButtonView>("closeButton", t, 250f, -200f, 200f, 60f, "Close", SCREEN_DEPTH);
		return screen;
	}

	private static UpgradesScreen MakeUpgradesScreen(Transform parent) {
		UpgradesScreen screen = Make.Component<UpgradesScreen>("upgradesScreen", parent);
		Transform t = screen.transform;
		screen.backgroundView = Make.Component<UIIndicator>("backgroundView", t);
		screen.upgradesViews = new List<UIUpgradeView>();
		screen.upgradesButtons = new List<UIButton>();
		// Index 0 is the weapons upgrade, 1 the armours upgrade (UpgradesController.GetUpgradeByIndex).
		for (int i = 0; i < 2; i++) {
			// Row 0 at y 100 and row 1 at y -20; each row's view is at x -150 and its button at x
			// 250.
			float y = 100f - 120f * i;
			UIUpgradeView view = Make.Component<UIUpgradeView>("upgradesViews[" + i + "]", t);
			Place(view, -150f, y);
			view.titleLabel = Text("titleLabel", view.transform, 0f, 25f, "");
			view.levelLabel = Text("levelLabel", view.transform, 0f, -5f, "");
			view.progressBar = Make.Component<UIProgressBar>("progressBar", view.transform);
			view.progressBar.localPosition = new Vector3(0f, -30f, 0f);
			screen.upgradesViews.Add(view);
			screen.upgradesButtons.Add(Button<UIButtonView>("upgradesButtons[" + i + "]", t, 250f, y, 200f, 80f, "", SCREEN_DEPTH));
		}
		screen.closeButton = Button<UIButtonView>("closeButton", t, 0f, -250f, 200f, 60f, "Close", SCREEN_DEPTH);
		return screen;
	}

	private static PauseMenuScreen MakeMenuScreen(Transform parent) {
		PauseMenuScreen screen = Make.Component<PauseMenuScreen>("menuScreen", parent);
		Transform t = screen.transform;
		screen.resumeButton = Button<UIButtonView>("resumeButton", t, 0f, 100f, 260f, 70f, "Resume", MENU_DEPTH);
		screen.soundButton = Button<UIButtonView>("soundButton", t, 0f, 0f, 260f, 70f, "", MENU_DEPTH);
		screen.quitButton = Button<UIButtonView>("quitButton", t, 0f, -100f, 260f, 70f, "Quit", MENU_DEPTH);
		// A spectator's controller never sets the sound caption, so it starts with the setting's.
		screen.SetSoundMode(Game.sound);
		return screen;
	}

	private static StatisticsScreen MakeStatisticsScreen(Transform parent) {
		StatisticsScreen screen = Make.Component<StatisticsScreen>("statisticsScreen", parent);
		Transform t = screen.transform;
		// Columns: minerals, structures, units, lost.
		string[] columns = { "Minerals", "Structures", "Units", "Lost" };
		Transform header = Make.Object("header", t).transform;
		for (int j = 0; j < columns.Length; j++) {
			// Column headers at x -100, 20, 140 and 260, the same x values as each row's value
			// labels below, so the values line up under them.
			Text("columns[" + j + "]", header, -100f + 120f * j, 300f, columns[j]);
		}
		// Four rows at y 220, 120, 20 and -80, with each row's title at x -300.
		screen.factionsFields = new UIFactionField[4];
		for (int i = 0; i < screen.factionsFields.Length; i++) {
			UIFactionField field = Make.Component<UIFactionField>("factionsFields[" + i + "]", t);
			Place(field, 0f, 220f - 100f * i);
			field.tileLabel = Text("tileLabel", field.transform, -300f, 0f, "");
			field.backgroundView = Make.Component<UIView>("backgroundView", field.transform);
			field.valuesLabels = new UIText[4];
			for (int j = 0; j < field.valuesLabels.Length; j++) {
				field.valuesLabels[j] = Text("valuesLabels[" + j + "]", field.transform, -100f + 120f * j, 0f, "");
			}
			screen.factionsFields[i] = field;
		}
		screen.buttonDone = Button<UIButtonView>("buttonDone", t, 0f, -280f, 200f, 60f, "Done", MENU_DEPTH);
		return screen;
	}

	private static FinalScreen MakeFinalScreen(Transform parent) {
		FinalScreen screen = Make.Component<FinalScreen>("finalScreen", parent);
		// A single message at the centre of the screen, hidden until it is shown.
		screen.message = Message("message", screen.transform, 0f, 0f);
		return screen;
	}

	/// <summary>
	/// The scene load waits for the appear animation to finish, so it must have one.
	/// </summary>
	private static void Place(Component component, float x, float y) {
		// Keeps z at 0, so every element stays in one plane in front of the UI camera.
		component.transform.localPosition = new Vector3(x, y, 0f);
	}

	private static UIText Text(string name, Transform parent, float x, float y, string text) {
		UIText label = Make.Component<UIText>(name, parent);
		Place(label, x, y);
		label.text = text;
		return label;
	}

	/// <summary>
	/// A button of size w x h centred at (x, y), its view on the same object: a label with the
	/// caption, a count label and an icon.
	/// </summary>
	private static UIButton Button<V>(string name, Transform parent, float x, float y, float w, float h, string caption, int depth) where V : UIButtonView {
		UIButton button = Make.Component<UIButton>(name, parent);
		Place(button, x, y);
		button.size = new Vector2(w, h);
		button.depth = depth;
		V view = button.gameObject.AddComponent<V>();
		view.label = Text("label", button.transform, 0f, 0f, caption);
		// The count label sits 15 in from the button's top-right corner: (25, 25) for an 80 x 80
		// order button.
		view.countLabel = Text("countLabel", button.transform, w / 2f - 15f, h / 2f - 15f, "");
		view.iconView = Make.Component<UIView>("iconView", button.transform);
		button.view = view;
		return button;
	}

	private static UITabButton Tab(string name, Transform parent, float x, float y) {
		UITabButton tab = Make.Component<UITabButton>(name, parent);
		Place(tab, x, y);
		tab.size = new Vector2(160f, 60f);
		// Every tab is 160 x 60 and uses SCREEN_DEPTH.
		tab.depth = SCREEN_DEPTH;
		return tab;
	}

	private static UIParamField Param(string name, Transform parent, float y) {
		UIParamField field = Make.Component<UIParamField>(name, parent);
		Place(field, 0f, y);
		field.valueLabel = Text("valueLabel", field.transform, 0f, 0f, "");
		return field;
	}

	private static UIDynamicMessage Message(string name, Transform parent, float x, float y) {
		UIDynamicMessage message = Make.Component<UIDynamicMessage>(name, parent);
		Place(message, x, y);
		message.labelView = Text("labelView", message.transform, 0f, 0f, "");
		message.backgroundView = Make.Component<UIView>("backgroundView", message.transform);
		// Every message made here starts hidden.
		message.Hide();
		return message;
	}
}
