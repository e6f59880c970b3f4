/*
 * Builds the menu scene entirely in code: a space backdrop with its planet and main camera, then a
 * UI root whose children are every menu screen and dialog. Build makes the leaf screens first and
 * the MainMenuScreen last, handing each screen to a field of the menu. The multiplayer screen
 * shares the custom game screen's data and the waiting screen, and gets the menu back as a
 * reference. Small private helpers at the end place each object at a local x, y with z 0 and fill
 * in its defaults, so the screen builders read as lists of positions. The campaign map is laid out
 * by angle and radius, one area per faction name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene "Menu": the space backdrop, and the main menu with its screens side by side under
/// one UI controller. The UI camera sees one unit a pixel with the origin at the screen's centre;
/// each element is placed there so that no two buttons of a screen overlap. The sound manager is
/// not built here: SoundManager.Find() makes it from its Resources prefab once, and it stays.
/// </summary>
public static class MenuScene {
	/// <summary>
	/// Depth given only to the buttons of the campaign screen's dialogs. Every other button keeps
	/// Button's default depth of 0.
	/// </summary>
	private const int DIALOG_DEPTH = 10;

	public static void Build() {
		// First, so that its Start (which sets the camera it zooms) runs before MainMenuScreen's.
		SpaceScene spaceScene = BuildSpaceScene();

		// The UI root's transform is the parent of every screen built below, so all of them hang
		// under the one UIController.
		UIController ui = BuildUi();
		Transform root = ui.transform;

		// Both objects are made once and passed to the custom game and campaign screens, so those
		// screens hold the same Faction array and the same Material.
		Faction[] factions = MenuData.Factions();
		Material mainMaterial = MenuData.Material("mainMaterial", Color.white);

		// The returned screen is not kept. The component still exists under root; this method
		// simply holds no reference to it.
		BuildLoadingScreen(root);
		// Built before the multiplayer screen, because BuildMultiplayerScreen takes it as an
		// argument.
		WaitingScreen waitingScreen = BuildWaitingScreen(root);
		InfoScreen infoScreen = BuildInfoScreen(root);
		ConfirmScreen rateScreen = BuildConfirmScreen("rateScreen", root, "Do you like the game? Rate it!", "Later", "Rate");
		ConfirmScreen quitScreen = BuildConfirmScreen("quitScreen", root, "Quit the game?", "Cancel", "Quit");
		// The CustomGameData made inside this builder is passed on to BuildMultiplayerScreen, so
		// both screens work on the same data component.
		CustomGameScreen customGameScreen = BuildCustomGameScreen(root, factions, mainMaterial);
		CorporationsScreen corporationScreen = BuildCorporationsScreen(root);
		DominationScreen dominationScreen = BuildDominationScreen(root, factions, mainMaterial, ui.uiCamera);
		MultiplayerScreen multiplayerScreen = BuildMultiplayerScreen(root, customGameScreen.data, waitingScreen, mainMaterial);

		// Made after every screen it points to, so all of its fields can be filled here.
		MainMenuScreen menu = Make.Component<MainMenuScreen>("MainMenuScreen", root);
		Transform t = menu.transform;
		menu.customGameScreen = customGameScreen;
		menu.dominationScreen = dominationScreen;
		menu.corporationScreen = corporationScreen;
		menu.multiplayerScreen = multiplayerScreen;
		menu.rateScreen = rateScreen;
		menu.quitScreen = quitScreen;
		menu.waitingScreen = waitingScreen;
		menu.infoScreen = infoScreen;
		menu.mainMaterial = mainMaterial;
		menu.spaceScene = spaceScene;
		// The buttons step down 60 units at a time, from y 100 to -80. Each is 40 high by Button's
		// default, which leaves a 20-unit gap between neighbours.
		menu.dominationButton = Button("dominationButton", t, 0f, 100f, "Campaign");
		menu.customGameButton = Button("customGameButton", t, 0f, 40f, "Custom game");
		menu.multiplayerButton = Button("multiplayerButton", t, 0f, -20f, "Multiplayer");
		// Only this main-menu button gets the count view, which adds a second label at its right
		// edge.
		ButtonView(menu.multiplayerButton);
		menu.moreGamesButton = Button("moreGamesButton", t, 0f, -80f, "More games");
		menu.versionLabel = Text("versionLabel", t, 0f, -340f, "");
		// Set here because BuildMultiplayerScreen ran before the menu existed. This closes the
		// reference cycle between the two screens.
		multiplayerScreen.mainMenuScreen = menu;
	}

	/// <summary>
	/// The UI root with its camera.
	/// </summary>
	public static UIController BuildUi() {
		// Made with no parent, so the UI root sits at the top level of the scene, beside the
		// SpaceScene.
		UIController ui = Make.Component<UIController>("UI");
		ui.uiCamera = Make.Component<Camera>("uiCamera", ui.transform);
		ui.uiCamera.orthographic = true;
		// An orthographic size is half the visible height in world units. With Screen.height 768,
		// the view spans y -384 to 384, exactly one unit per pixel. The value is read once here,
		// when the scene is built.
		ui.uiCamera.orthographicSize = Screen.height / 2f;
		// A Unity camera looks along +z by default, so this places the UI elements, all at z 0,
		// 100 units in front of it.
		ui.uiCamera.transform.localPosition = new Vector3(0f, 0f, -100f);
		return ui;
	}

	private static SpaceScene BuildSpaceScene() {
		// Made at the top level, not under the UI, so the UI camera's placement does not move it.
		SpaceScene space = Make.Component<SpaceScene>("SpaceScene");
		Transform t = space.transform;
		space.planet = MeshObject("planet", t, 0f, 0f, MenuData.Material("planet", Color.gray)).transform;
		space.planetAtmosphere = MeshObject("planetAtmosphere", t, 0f, 0f, MenuData.Material("planetAtmosphere", Color.cyan)).transform;
		space.mainCamera = Make.Component<Camera>("mainCamera", t);
		// The MainCamera tag is what Unity's Camera.main looks up, so that lookup returns this
		// camera rather than the UI camera.
		space.mainCamera.gameObject.tag = "MainCamera";
		space.planetRotate = new Vector3(0f, 6f, 0f);
		space.fovRange = new Interval(40f, 60f);
		space.fovAnimationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		space.animationTime = 1f;
		space.cameraDefaultPoint = new Vector3(0f, 0f, -30f);
		space.cameraZoomPoint = new Vector3(0f, 0f, -15f);
		return space;
	}

	public static LoadingScreen BuildLoadingScreen(Transform root) {
		LoadingScreen screen = Make.Component<LoadingScreen>("LoadingScreen", root);
		Transform t = screen.transform;
		Text("textLabel", t, 0f, 0f, "Loading");
		// The indicator sits 60 units below the centred "Loading" label.
		screen.indicatorAnimation = Indicator(t, 0f, -60f);
		// The scene load starts when this animation has finished.
		screen.appearAnimation = Fade(t);
		return screen;
	}

	public static WaitingScreen BuildWaitingScreen(Transform root) {
		WaitingScreen screen = Make.Component<WaitingScreen>("WaitingScreen", root);
		Transform t = screen.transform;
		// The 500 by 200 background and the text root are both centred on the screen's origin.
		screen.backgroundEditor = Element<MeshEditor>("backgroundEditor", t, 0f, 0f);
		screen.backgroundEditor.size = new Vector2(500f, 200f);
		// The label hangs from its own empty root rather than from the screen. The text can then
		// be moved or hidden as a group without touching the background.
		screen.textRootElement = Make.Object("textRootElement", t).transform;
		screen.textLabel = Text("textLabel", screen.textRootElement, 0f, 0f, "");
		screen.textRenderer = screen.textLabel.gameObject.AddComponent<UITextRenderer>();
		screen.indicatorAnimation = Indicator(t, 0f, 50f);
		screen.animatedLayer = Element<UIAnimatedLayer>("animatedLayer", t, 0f, 0f);
		// The button is a child of the animated layer. Both layer fades below take that layer as
		// their root and the button's label as their only fade element.
		screen.cancelButton = Button("cancelButton", screen.animatedLayer.transform, 0f, -100f, "Cancel");
		// The cancel button is seen only once the wait can be cancelled.
		UIText cancelLabel = screen.cancelButton.GetComponentInChildren<UIText>();
		// Starts fully transparent, so the label is invisible before the first appear fade runs.
		cancelLabel.alpha = 0f;
		// The appear curve takes the label's alpha from 0 to 1 and the disappear curve from 1 to
		// 0. Each uses Fade's fixed duration.
		screen.animatedLayer.appearAnimation = Fade(screen.animatedLayer.transform, "appearAnimation", cancelLabel, 0f, 1f);
		screen.animatedLayer.disappearAnimation = Fade(screen.animatedLayer.transform, "disappearAnimation", cancelLabel, 1f, 0f);
		// This screen-wide fade has no fade elements, only its root transform.
		screen.appearAnimation = Fade(t);
		return screen;
	}

	public static InfoScreen BuildInfoScreen(Transform root) {
		InfoScreen screen = Make.Component<InfoScreen>("InfoScreen", root);
		Transform t = screen.transform;
		// Same layout as the confirm screens: text 50 above the centre, button 100 below.
		screen.textLabel = Text("textLabel", t, 0f, 50f, "");
		screen.closeButton = Button("closeButton", t, 0f, -100f, "OK");
		return screen;
	}

	/// <summary>
	/// The name argument becomes the GameObject's name, so the rate and quit screens, which share
	/// this layout, can be told apart in the hierarchy.
	/// </summary>
	private static ConfirmScreen BuildConfirmScreen(string name, Transform root, string message, string cancel, string confirm) {
		ConfirmScreen screen = Make.Component<ConfirmScreen>(name, root);
		Transform t = screen.transform;
		Text("messageLabel", t, 0f, 50f, message);
		// Each button is 200 wide, so at x -120 and 120 they span -220 to -20 and 20 to 220,
		// leaving a 40-unit gap.
		screen.cancelButton = Button("cancelButton", t, -120f, -100f, cancel);
		screen.confirmButton = Button("confirmButton", t, 120f, -100f, confirm);
		return screen;
	}

	private static CustomGameScreen BuildCustomGameScreen(Transform root, Faction[] factions, Material mainMaterial) {
		CustomGameScreen screen = Make.Component<CustomGameScreen>("CustomGameScreen", root);
		Transform t = screen.transform;
		// The data component is a child of the screen, so it also lives under the UI root.
		screen.data = Make.Component<CustomGameData>("data", t);
		screen.data.factions = factions;
		screen.data.maps = MenuData.CustomMaps();
		screen.mainMaterial = mainMaterial;
		// The three tab rows sit at y 250, 170 and 90, 80 apart. A spacing of 180 gives 160-wide
		// tabs; the mode row's spacing of 160 gives 140-wide tabs.
		screen.factionsTabs = Tabs("factionsTabs", t, 250f, MenuData.factionNames, 180f);
		screen.modsTabs = Tabs("modsTabs", t, 170f, MenuData.modeNames, 160f);
		screen.difficultyTabs = Tabs("difficultyTabs", t, 90f, MenuData.difficultyNames, 180f);
		// The map arrows, each 100 wide, sit at x -250 and 250, either side of the map view at the
		// centre.
		screen.prevMapButton = Button("prevMapButton", t, -250f, -40f, "<", 100f);
		screen.mapView = View("mapView", t, 0f, -40f);
		screen.nextMapButton = Button("nextMapButton", t, 250f, -40f, ">", 100f);
		// At x -200 and 200, these 200-wide buttons span -300 to -100 and 100 to 300.
		screen.closeButton = Button("closeButton", t, -200f, -300f, "Close");
		screen.startButton = Button("startButton", t, 200f, -300f, "Start");
		return screen;
	}

	public static CorporationsScreen BuildCorporationsScreen(Transform root) {
		CorporationsScreen screen = Make.Component<CorporationsScreen>("CorporationsScreen", root);
		Transform t = screen.transform;
		screen.corporationsButtons = new List<UIButton>();
		screen.progressLabels = new List<UIText>();
		// One button and one progress label per faction name, centred as a row. With four names, x
		// = (i - 1.5) * 220 gives -330, -110, 110 and 330. The 200-wide buttons leave a 20-unit
		// gap, and each label sits 60 below its button.
		for (int i = 0; i < MenuData.factionNames.Length; i++) {
			float x = (i - (MenuData.factionNames.Length - 1) / 2f) * 220f;
			screen.corporationsButtons.Add(Button("corporationsButtons[" + i + "]", t, x, 60f, MenuData.factionNames[i]));
			screen.progressLabels.Add(Text("progressLabels[" + i + "]", t, x, 0f, ""));
		}
		screen.closeButton = Button("closeButton", t, 0f, -300f, "Close");
		return screen;
	}

	/// <summary>
	/// The campaign map: one area per faction around the centre, each a capital and two tiles;
	/// the tiles of an area are joined, and each area to the next one. Its dialogs are screens of
	/// their own beside it.
	/// </summary>
	private static DominationScreen BuildDominationScreen(Transform root, Faction[] factions, Material mainMaterial, Camera uiCamera) {
		// The schemes and the neutral material are shared by the map tiles, the forces bar and the
		// arrow view.
		Material[] schemes = MenuData.ColorSchemes();
		Material neutral = MenuData.Material("neutral", Color.gray);

		DominationScreen screen = Make.Component<DominationScreen>("DominationScreen", root);
		Transform t = screen.transform;
		screen.data = Make.Component<DominationGameData>("data", t);
		screen.data.factions = factions;
		screen.data.researchTree = MenuData.ResearchTree();
		screen.data.maps = MenuData.DominationMaps();
		screen.data.mapsSets = MenuData.MapsSets();
		screen.data.tutorialMap = MenuData.TUTORIAL_MAP;
		screen.mainMaterial = mainMaterial;
		// The corner buttons sit at x -380 and 380, below the info bar at y -260.
		screen.closeButton = Button("closeButton", t, -380f, -330f, "Close");
		screen.startButton = Button("startButton", t, 380f, -330f, "Start");
		// Takes the touches on the map that no button takes; the tiles are picked through the UI camera.
		screen.interactiveController = Make.Component<InteractiveElementController>("interactiveController", t);
		screen.interactiveController.gameCamera = uiCamera;
		// The map is built before the enemy controller, which is given both it and the screen's
		// data.
		screen.dominationMap = BuildDominationMap(t, schemes, neutral);
		screen.enemyController = Make.Component<DominationMapEnemyController>("enemyController", t);
		screen.enemyController.data = screen.data;
		screen.enemyController.dominationMap = screen.dominationMap;
		screen.infoBar = Element<UIMapInfoBar>("infoBar", t, 0f, -260f);
		Transform bar = screen.infoBar.transform;
		screen.infoBar.zoneLabel = Text("zoneLabel", bar, -250f, 0f, "");
		screen.infoBar.resourcesLabel = Text("resourcesLabel", bar, -50f, 0f, "");
		screen.infoBar.researchLabel = Text("researchLabel", bar, 150f, 0f, "");
		// The labels run left to right at x -250, -50 and 150, and the forces bar closes the row
		// at 330.
		screen.infoBar.forceBar = ForcesBar(bar, 330f, 0f, schemes, neutral);
		// The two progress fields take the top corners, at y 330.
		screen.resourcesBar = ProgressField("resourcesBar", t, -300f, 330f);
		screen.researchBar = ProgressField("researchBar", t, 300f, 330f);
		screen.pointArrowView = Element<UIPointArrowView>("pointArrowView", t, 0f, 0f);
		// The arrow view gets its own MeshFilter and MeshRenderer. Its root and target points are
		// empty children, both starting at the view's origin.
		screen.pointArrowView.gameObject.AddComponent<MeshFilter>();
		screen.pointArrowView.elementRenderer = screen.pointArrowView.gameObject.AddComponent<MeshRenderer>();
		screen.pointArrowView.rootPoint = Make.Object("rootPoint", screen.pointArrowView.transform).transform;
		screen.pointArrowView.targetPoint = Make.Object("targetPoint", screen.pointArrowView.transform).transform;
		screen.pointArrowView.colorSchemes = schemes;
		screen.pointArrowView.mapSize = 500f;
		screen.unitRenderer = Make.Component<UnitRenderer>("unitRenderer", t);
		screen.appearAnimation = Fade(t);

		// The dialogs are parented to root, not to the campaign screen, so they are its siblings
		// in the hierarchy. The screen reaches them only through its fields.
		TechnologyDialog technology = Make.Component<TechnologyDialog>("TechnologyDialog", root);
		technology.iconView = View("iconView", technology.transform, 0f, 100f);
		technology.titleText = Text("titleText", technology.transform, 0f, 30f, "");
		technology.infoText = Text("infoText", technology.transform, 0f, -30f, "");
		// Every button in the three dialogs gets DIALOG_DEPTH, unlike the buttons of the screen
		// they belong to.
		technology.doneButton = Button("doneButton", technology.transform, 0f, -150f, "OK", 200f, DIALOG_DEPTH);
		screen.technologyDialog = technology;

		CongratulationDialog congratulation = Make.Component<CongratulationDialog>("CongratulationDialog", root);
		Text("messageLabel", congratulation.transform, 0f, 50f, "Congratulations! Every zone is yours.");
		congratulation.doneButton = Button("doneButton", congratulation.transform, 0f, -100f, "OK", 200f, DIALOG_DEPTH);
		screen.congratulationDialog = congratulation;

		// Same message and button layout as BuildConfirmScreen. It is built inline because its
		// buttons need DIALOG_DEPTH and its component is ConfirmDialog.
		ConfirmDialog tutorial = Make.Component<ConfirmDialog>("tutorialDialog", root);
		Text("messageLabel", tutorial.transform, 0f, 50f, "Play the tutorial first?");
		tutorial.cancelButton = Button("cancelButton", tutorial.transform, -120f, -100f, "No", 200f, DIALOG_DEPTH);
		tutorial.confirmButton = Button("confirmButton", tutorial.transform, 120f, -100f, "Yes", 200f, DIALOG_DEPTH);
		screen.tutorialDialog = tutorial;
		return screen;
	}

	/// <summary>
	/// Each tile index i reads radius[i] and turn[i], which have three entries, and the Connect
	/// calls use tiles 0 to 2. So MenuData.AREA_TILES must be exactly 3 for this loop to run
	/// without an index error.
	/// </summary>
	private static DominationMap BuildDominationMap(Transform parent, Material[] schemes, Material neutral) {
		DominationMap map = Make.Component<DominationMap>("dominationMap", parent);
		map.elements = new List<DominationMapElement>();
		map.areas = new List<DominationMap.DominationMapArea>();
		map.startLocations = new List<DominationMapElement>();
		map.resourcesSets = MenuData.ResourcesSets();
		float[] radius = { 250f, 140f, 140f };
		float[] turn = { 0f, -22f, 22f };
		for (int a = 0; a < MenuData.factionNames.Length; a++) {
			DominationMap.DominationMapArea area = new DominationMap.DominationMapArea();
			area.elements = new List<DominationMapElement>();
			for (int i = 0; i < MenuData.AREA_TILES; i++) {
				// Area a is centred on 45 + 90a degrees. For a = 0, the capital lands at about
				// (176.8, 176.8) with radius 250, and the other two tiles at 23 and 67 degrees
				// with radius 140, about (128.9, 54.7) and (54.7, 128.9). Four areas fill the
				// circle; a fifth would land on the first.
				float angle = (45f + 90f * a + turn[i]) * Mathf.Deg2Rad;
				Vector3 position = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * radius[i];
				// The index is the running count of map.elements, so tiles are numbered across
				// areas in build order: area 0 gets 0 to 2, area 1 gets 3 to 5.
				DominationMapElement element = MapElement(map.transform, map.elements.Count, position, schemes, neutral);
				area.elements.Add(element);
				map.elements.Add(element);
			}
			map.areas.Add(area);
			// The capital, the first tile built at radius 250, is the area's start location.
			map.startLocations.Add(area.elements[0]);
			Connect(area.elements[0], area.elements[1]);
			Connect(area.elements[0], area.elements[2]);
			Connect(area.elements[1], area.elements[2]);
			// Links the previous area's third tile to this area's second tile, chaining the areas
			// in build order.
			if (a > 0)
				Connect(map.areas[a - 1].elements[2], area.elements[1]);
		}
		// Closes the ring from the last area back to the first. With a single area, this adds the
		// link between its tiles 2 and 1 a second time. With no faction names, the index -1
		// throws.
		Connect(map.areas[map.areas.Count - 1].elements[2], map.areas[0].elements[1]);
		return map;
	}

	private static DominationMapElement MapElement(Transform parent, int index, Vector3 position, Material[] schemes, Material neutral) {
		DominationMapElement element = Element<DominationMapElement>("elements[" + index + "]", parent, position.x, position.y);
		// The zone name is 1-based: index 0 becomes "Zone1".
		element.zoneName = "Zone" + (index + 1);
		element.bound = 40f;
		element.connections = new List<DominationMapElement>();
		UIDominationMapElementView view = Element<UIDominationMapElementView>("view", element.transform, 0f, 0f);
		view.gameObject.AddComponent<MeshFilter>();
		view.tileRenderer = view.gameObject.AddComponent<MeshRenderer>();
		// Every tile starts with the neutral material, which is also kept as its default.
		view.tileRenderer.sharedMaterial = neutral;
		view.colorSchemes = schemes;
		view.defaultMaterial = neutral;
		// The marker of a zone that can be attacked.
		view.pointView = View("pointView", view.transform, 0f, 0f);
		view.pointView.texture = MenuData.Texture("marker");
		// The marker spins about z, the axis the UI camera looks along.
		view.pointRotateSpeed = new Vector3(0f, 0f, 90f);
		element.view = view;
		return element;
	}

	/// <summary>
	/// Adds each tile to the other's list, so links are always two-way. Nothing stops the same pair
	/// from being added twice.
	/// </summary>
	private static void Connect(DominationMapElement a, DominationMapElement b) {
		a.connections.Add(b);
		b.connections.Add(a);
	}

	/// <summary>
	/// A centre segment and six around it.
	/// </summary>
	private static UIForcesBar ForcesBar(Transform parent, float x, float y, Material[] schemes, Material neutral) {
		UIForcesBar bar = Element<UIForcesBar>("forceBar", parent, x, y);
		bar.colorsSchemes = schemes;
		bar.defaultMaterial = neutral;
		bar.elements = new List<UIForcesBar.Element>();
		// i = 0 has distance 0, so it is the centre segment. i = 1 to 6 sit 20 units out at
		// 60-degree steps; for example, i = 1 is at about (10, 17.3).
		for (int i = 0; i < 7; i++) {
			float angle = 60f * i * Mathf.Deg2Rad;
			float distance = i == 0 ? 0f : 20f;
			UIForcesBar.Element element = new UIForcesBar.Element();
			element.gameObject = MeshObject("elements[" + i + "]", bar.transform, Mathf.Cos(angle) * distance, Mathf.Sin(angle) * distance, neutral).gameObject;
			bar.elements.Add(element);
		}
		return bar;
	}

	private static UIProgressField ProgressField(string name, Transform parent, float x, float y) {
		UIProgressField field = Element<UIProgressField>(name, parent, x, y);
		field.valueLabel = Text("valueLabel", field.transform, 0f, 0f, "");
		// The bar sits 20 units below its value label.
		field.progressBar = Element<UIProgressBar>("progressBar", field.transform, 0f, -20f);
		return field;
	}

	private static MultiplayerScreen BuildMultiplayerScreen(Transform root, CustomGameData data, WaitingScreen waitingScreen, Material mainMaterial) {
		MultiplayerScreen screen = Make.Component<MultiplayerScreen>("MultiplayerScreen", root);
		Transform t = screen.transform;
		screen.data = data;
		screen.mainMaterial = mainMaterial;
		screen.waitingScreen = waitingScreen;

		// Made once from these prefabs, then found again on the return to the menu.
		GameCenterMultiplayer gameCenter = Make.Prefab<GameCenterMultiplayer>("GameCenterMultiplayer");
		GameCenterAdapter adapter = Make.Prefab<GameCenterAdapter>("GameCenterAdapter");
		// The adapter and the services both point at the same GameCenterMultiplayer instance.
		adapter.gameCenterMultiplayerPrefab = gameCenter;
		adapter.version = 1;
		GameCenterServices services = Make.Prefab<GameCenterServices>("GameCenterServices");
		services.gameCenterMultiplayerPrefab = gameCenter;
		// The invite manager sits on the services object and is handed that object's
		// GameCenterServices.
		services.gameObject.AddComponent<GameCenterInviteManager>().gameCenterServices = services;
		// These fields receive the GameCenter adapter and services made just above.
		screen.androidNetworkAdapter = adapter;
		screen.androidMultiplayerServices = services;
		screen.multiplayerMatchPrefab = Make.Prefab<MultiplayerMatch>("MultiplayerMatch");
		screen.multiplayerMatchPrefab.maps = MenuData.MatchMaps();

		screen.factionsTabs = Tabs("factionsTabs", t, 250f, MenuData.factionNames, 180f);
		screen.rankView = Element<UIRankView>("rankView", t, -200f, 100f);
		screen.rankView.iconView = View("iconView", screen.rankView.transform, 0f, 0f);
		screen.rankView.iconRenderer = MeshObject("iconRenderer", screen.rankView.transform, 0f, 0f, MenuData.Material("rank", Color.white));
		screen.ratingBar = Element<UIRatingBar>("ratingBar", t, 150f, 100f);
		// Five indicators at x = (i - 2) * 40, that is -80, -40, 0, 40 and 80, centred on the
		// rating bar.
		screen.ratingBar.indicators = new UIIndicator[5];
		for (int i = 0; i < screen.ratingBar.indicators.Length; i++)
			screen.ratingBar.indicators[i] = Element<UIIndicator>("indicators[" + i + "]", screen.ratingBar.transform, (i - 2) * 40f, 0f);
		// The player's rating (points / 40) gives ranks 0..1.
		screen.ratingCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		// The three buttons are 220 wide at x -260, 0 and 260, so they span -370 to -150, -110 to
		// 110 and 150 to 370, with 40-unit gaps.
		screen.findMatchButton = Button("findMatchButton", t, -260f, -100f, "Find match", 220f);
		screen.invitePlayerButton = Button("invitePlayerButton", t, 0f, -100f, "Invite player", 220f);
		screen.invitesButton = Button("invitesButton", t, 260f, -100f, "Invites", 220f);
		ButtonView(screen.invitesButton);
		screen.closeButton = Button("closeButton", t, 0f, -300f, "Close");
		screen.appearAnimation = Fade(t);
		return screen;
	}

	// elements

	private static T Element<T>(string name, Transform parent, float x, float y) where T : Component {
		// Every helper below goes through here. The z of 0 keeps each element in the one plane in
		// front of the UI camera.
		T component = Make.Component<T>(name, parent);
		component.transform.localPosition = new Vector3(x, y, 0f);
		return component;
	}

	private static UIText Text(string name, Transform parent, float x, float y, string text) {
		UIText label = Element<UIText>(name, parent, x, y);
		label.text = text;
		return label;
	}

	private static UIView View(string name, Transform parent, float x, float y) {
		return Element<UIView>(name, parent, x, y);
	}

	private static UIButton Button(string name, Transform parent, float x, float y, string caption, float width = 200f, int depth = 0) {
		UIButton button = Element<UIButton>(name, parent, x, y);
		// Every button is 40 high. Only the width and the depth vary.
		button.size = new Vector2(width, 40f);
		button.depth = depth;
		// The caption child is named "label", and ButtonView finds it by that name.
		Text("label", button.transform, 0f, 0f, caption);
		return button;
	}

	/// <summary>
	/// A view for a button that shows a count: its caption label and a count label.
	/// </summary>
	private static void ButtonView(UIButton button) {
		button.view = button.gameObject.AddComponent<UIButtonView>();
		// This depends on Button having made a child named "label". On a button built any other
		// way, Find returns null and GetComponent throws.
		button.view.label = button.transform.Find("label").GetComponent<UIText>();
		// Placed at the button's right edge and 20 up. For the default 200 width, that is x 100.
		button.view.countLabel = Text("countLabel", button.transform, button.size.x / 2f, 20f, "");
	}

	private static List<UITabButton> Tabs(string field, Transform parent, float y, string[] captions, float spacing) {
		List<UITabButton> tabs = new List<UITabButton>();
		for (int i = 0; i < captions.Length; i++) {
			// The row is centred on x 0. With three captions and spacing 180, the tabs sit at
			// -180, 0 and 180, and their width of spacing - 20 leaves a 20-unit gap. Objects are
			// named field[i].
			UITabButton tab = Element<UITabButton>(field + "[" + i + "]", parent, (i - (captions.Length - 1) / 2f) * spacing, y);
			tab.size = new Vector2(spacing - 20f, 40f);
			Text("label", tab.transform, 0f, 0f, captions[i]);
			tabs.Add(tab);
		}
		return tabs;
	}

	private static UIFadeAnimation Fade(Transform parent, string name = "appearAnimation", UIElement element = null, float from = 0f, float to = 1f) {
		UIFadeAnimation fade = Make.Component<UIFadeAnimation>(name, parent);
		fade.rootTransform = parent;
		// With no element, the array is empty rather than null, so only the root transform is
		// given.
		fade.fadeElements = element == null ? new UIElement[0] : new UIElement[] { element };
		fade.fadeAnimationCurve = AnimationCurve.Linear(0f, from, 1f, to);
		// Every fade made here, whether appear or disappear, has the same duration.
		fade.aminationTime = 0.3f;
		return fade;
	}

	private static UIIndicatorAnimation Indicator(Transform parent, float x, float y) {
		UIIndicatorAnimation animation = Element<UIIndicatorAnimation>("indicatorAnimation", parent, x, y);
		// The UIIndicator sits on the same object as the animation that drives it.
		animation.indicator = animation.gameObject.AddComponent<UIIndicator>();
		return animation;
	}

	private static Renderer MeshObject(string name, Transform parent, float x, float y, Material material) {
		// The MeshFilter gets no mesh here; only the renderer's material is set.
		MeshRenderer renderer = Element<MeshRenderer>(name, parent, x, y);
		renderer.gameObject.AddComponent<MeshFilter>();
		renderer.sharedMaterial = material;
		return renderer;
	}
}
