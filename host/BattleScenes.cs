using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle scenes, one per map of the custom game data (MenuData.mapNames): "Map2" for two
/// players, "Map4" for four. A map is plain ground with control points (four platforms each, a
/// mineral point with crystals, a rally point and a beacon), a key point on each, the start
/// points, the camera rig looking down at it, the fog of war, the effects, the scenario loader,
/// the player controller and the HUD.
/// </summary>
public static class BattleScenes {
	public const float PLATFORM_OFFSET = 3.5f;
	public const float MINERAL_OFFSET = 6f;
	public const float RALLY_OFFSET = 5f;

	/// <summary>
	/// A control point of a map: where it lies and the way its mineral point lies (the rally
	/// point lies the other way).
	/// </summary>
	internal class Point {
		public Vector3 position;
		public Vector3 outward;

		public Point(float x, float z, float outwardX, float outwardZ) {
			position = new Vector3(x, 0f, z);
			outward = new Vector3(outwardX, 0f, outwardZ).normalized;
		}
	}

	/// <summary>
	/// Two bases on the x axis and a neutral point between them.
	/// </summary>
	public static void Map2() {
		Build(map2Size, Map2Points(), map2StartPoints, map2Links);
	}

	internal static readonly Vector2 map2Size = new Vector2(60f, 40f);
	internal static readonly int[] map2StartPoints = { 0, 2 };
	internal static readonly int[][] map2Links = { new[] { 0, 1 }, new[] { 1, 2 } };

	internal static Point[] Map2Points() {
		return new Point[] {
			new Point(-22f, 0f, -1f, 0f),
			new Point(0f, 0f, 0f, -1f),
			new Point(22f, 0f, 1f, 0f)
		};
	}

	/// <summary>
	/// Four bases in the corners (start points in the order SW, NE, SE, NW) and a neutral point in
	/// the middle; each base is linked to the middle and to its two neighbours.
	/// </summary>
	public static void Map4() {
		Point[] points = {
			new Point(-20f, -20f, -1f, -1f),
			new Point(20f, 20f, 1f, 1f),
			new Point(20f, -20f, 1f, -1f),
			new Point(-20f, 20f, -1f, 1f),
			new Point(0f, 0f, 0f, -1f)
		};
		int[][] links = {
			new[] { 0, 4 }, new[] { 1, 4 }, new[] { 2, 4 }, new[] { 3, 4 },
			new[] { 0, 2 }, new[] { 2, 1 }, new[] { 1, 3 }, new[] { 3, 0 }
		};
		Build(new Vector2(60f, 60f), points, new[] { 0, 1, 2, 3 }, links);
	}

	static void Build(Vector2 size, Point[] points, int[] startPoints, int[][] links) {
		Material[] schemes = MenuData.ColorSchemes();
		DynamicCamera dynamicCamera;
		World(size, points, startPoints, links, schemes, out dynamicCamera);

		ScenarioLoader loader = Make.Component<ScenarioLoader>("scenarioLoader");
		loader.scenarios = BattleData.Scenarios(schemes);

		Player(dynamicCamera, schemes);
		Hud(dynamicCamera);
	}

	/// <summary>
	/// The ground of a battle: the light, the camera border and rig, the fog, the effects, the
	/// scene services and the map with its points.
	/// </summary>
	internal static Map World(Vector2 size, Point[] points, int[] startPoints, int[][] links, Material[] schemes, out DynamicCamera dynamicCamera) {
		Transform lighting = Make.Object("lightingTransform").transform;
		lighting.rotation = Quaternion.Euler(50f, -30f, 0f);

		CameraBorder border = Make.Component<CameraBorder>("cameraBorder");
		border.size = size;

		dynamicCamera = DynamicCameraRig(points[startPoints[0]].position);
		FogOfWar(size);
		Effects();
		Make.Component<SceneResources>("sceneResources");
		Make.Component<HitController>("hitController");
		Make.Component<MovementManager>("movementManager");
		Make.Component<UnitRenderer>("unitRenderer");

		Map map = Map(size, points, startPoints, links, schemes);
		map.lightingTransform = lighting;
		return map;
	}

	internal static PlayerContoller Player(DynamicCamera dynamicCamera, Material[] schemes) {
		PlayerContoller player = Make.Component<PlayerContoller>("playerController");
		player.dynamicCamera = dynamicCamera;
		player.rallyPointPrefab = BattleData.RallyPointPrefab(schemes);
		player.playerCursorPrefab = BattleData.PlayerCursorPrefab();
		player.notificationSystem = Make.Component<NotificationSystem>("notificationSystem", player.transform);
		player.unitSupportController = Make.Component<UnitSupportController>("unitSupportController", player.transform);
		player.unitSelection = Make.Component<UnitSelection>("unitSelection", player.transform);
		return player;
	}

	/// <summary>
	/// The HUD, whose map touches go through the game camera.
	/// </summary>
	internal static HUD Hud(DynamicCamera dynamicCamera) {
		HUD hud = BattleHud.Build();
		hud.elementController.gameCamera = dynamicCamera.gameCamera;
		return hud;
	}

	/// <summary>
	/// The rig stands on the ground point looked at; its orthographic camera looks down at 60
	/// degrees from 30 units away.
	/// </summary>
	static DynamicCamera DynamicCameraRig(Vector3 point) {
		DynamicCamera rig = Make.Component<DynamicCamera>("dynamicCamera");
		rig.position = point;
		rig.gluingCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		rig.zoomRange = new Interval(10f, 30f);
		Camera camera = Make.Component<Camera>("gameCamera", rig.transform);
		camera.gameObject.tag = "MainCamera";
		camera.orthographic = true;
		camera.transform.localRotation = Quaternion.Euler(60f, 0f, 0f);
		camera.transform.localPosition = Quaternion.Euler(60f, 0f, 0f) * new Vector3(0f, 0f, -30f);
		rig.gameCamera = camera;
		return rig;
	}

	/// <summary>
	/// The fog map covers the ground; the fog mesh (a grid with vertex colours) follows the camera.
	/// </summary>
	static void FogOfWar(Vector2 size) {
		Transform root = Make.Object("fogMapRootPoint").transform;
		FogOfWar fog = Make.Component<FogOfWar>("fogOfWar", root);
		fog.fogMapRootPoint = root;
		fog.fogMapSize = size + new Vector2(20f, 20f);
		fog.fogMapDefinition = 1f;
		fog.viewportRange = 20f;
		fog.meshFilter = fog.gameObject.AddComponent<MeshFilter>();
		fog.meshFilter.mesh = Grid(10, fog.viewportRange * 2f);
		fog.borderRenderer = Make.Component<MeshRenderer>("borderRenderer", fog.transform);
		fog.borderRenderer.material = MenuData.Material("Fog", Color.black);
	}

	/// <summary>
	/// A flat square of (cells + 1)^2 vertices, with a colour each.
	/// </summary>
	static Mesh Grid(int cells, float width) {
		Mesh mesh = new Mesh();
		int n = cells + 1;
		Vector3[] vertices = new Vector3[n * n];
		for (int x = 0; x < n; x++)
			for (int z = 0; z < n; z++)
				vertices[x * n + z] = new Vector3(width * ((float)x / cells - 0.5f), 0f, width * ((float)z / cells - 0.5f));
		List<int> triangles = new List<int>();
		for (int x = 0; x < cells; x++)
			for (int z = 0; z < cells; z++) {
				int i = x * n + z;
				triangles.AddRange(new[] { i, i + 1, i + n, i + 1, i + n + 1, i + n });
			}
		mesh.vertices = vertices;
		mesh.colors = new Color[vertices.Length];
		mesh.triangles = triangles.ToArray();
		return mesh;
	}

	static void Effects() {
		EffectsLibrary library = Make.Component<EffectsLibrary>("effectsLibrary");
		string[] names = System.Enum.GetNames(typeof(EffectsLibrary.EffectType));
		library.particleSystems = new ParticleSystem[names.Length];
		for (int i = 0; i < names.Length; i++)
			library.particleSystems[i] = Make.Component<ParticleSystem>(names[i], library.transform);
	}

	static Map Map(Vector2 size, Point[] points, int[] startPoints, int[][] links, Material[] schemes) {
		Map map = Make.Component<Map>("map");
		map.controlPoints = new ControlPoint[points.Length];
		map.keyPoints = new KeyPoint[points.Length];
		for (int i = 0; i < points.Length; i++) {
			ControlPoint controlPoint = ControlPoint("controlPoints[" + i + "]", map.transform, points[i], schemes);
			map.controlPoints[i] = controlPoint;

			KeyPoint keyPoint = Make.Component<KeyPoint>("keyPoints[" + i + "]", map.transform);
			keyPoint.position = points[i].position;
			keyPoint.type = Target.Type.Ground;
			keyPoint.controlPoint = controlPoint;
			keyPoint.connections = new List<KeyPoint>();
			map.keyPoints[i] = keyPoint;
		}
		foreach (int[] link in links) {
			map.keyPoints[link[0]].connections.Add(map.keyPoints[link[1]]);
			map.keyPoints[link[1]].connections.Add(map.keyPoints[link[0]]);
		}

		map.startConfiguration = new MapStartConfiguration();
		map.startConfiguration.startPoints = new ControlPoint[startPoints.Length];
		for (int i = 0; i < startPoints.Length; i++)
			map.startConfiguration.startPoints[i] = map.controlPoints[startPoints[i]];

		MapTile tile = Make.Component<MapTile>("tiles[0]", map.transform);
		tile.transform.localScale = new Vector3(size.x, 1f, size.y);
		tile.miniMapMesh = Grid(1, 1f);
		map.tiles = new[] { tile };

		MiniMap miniMap = Make.Component<MiniMap>("miniMap", map.transform);
		miniMap.meshFilter = miniMap.gameObject.AddComponent<MeshFilter>();
		miniMap.miniMapCamera = Make.Component<Camera>("miniMapCamera", miniMap.transform);
		miniMap.miniMapCamera.orthographic = true;
		miniMap.miniMapCamera.orthographicSize = Mathf.Max(size.x, size.y) / 2f;
		miniMap.miniMapCamera.transform.position = new Vector3(0f, 50f, 0f);
		miniMap.miniMapCamera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		map.miniMap = miniMap;
		return map;
	}

	static ControlPoint ControlPoint(string name, Transform parent, Point point, Material[] schemes) {
		ControlPoint controlPoint = Make.Component<ControlPoint>(name, parent);
		Transform t = controlPoint.transform;
		controlPoint.position = point.position;
		controlPoint.controlRange = 5f;
		controlPoint.vistionRange = 10f;
		controlPoint.colorSchemes = schemes;

		ControlPointController controller = Make.Component<ControlPointController>("controller", t);
		controller.controlPoint = controlPoint;
		controller.occupantsForceCurve = AnimationCurve.Linear(0f, 0.2f, 1f, 1f);
		controller.recoverForce = 0.1f;
		controller.maxOccupants = 20f;
		controlPoint.controller = controller;

		controlPoint.progressBar = Make.Component<UICircleBar>("progressBar", t);

		controlPoint.platforms = new Platform[4];
		for (int i = 0; i < 4; i++) {
			Vector3 offset = Quaternion.Euler(0f, 45f + 90f * i, 0f) * Vector3.forward * PLATFORM_OFFSET * Mathf.Sqrt(2f);
			controlPoint.platforms[i] = Platform("platforms[" + i + "]", t, point.position + offset, offset.normalized, schemes);
		}

		controlPoint.mineralPoint = MineralPoint(t, point.position, point.position + point.outward * MINERAL_OFFSET);

		controlPoint.rallyPoint = Make.Object("rallyPoint", t).transform;
		controlPoint.rallyPoint.position = point.position - point.outward * RALLY_OFFSET;
		controlPoint.rallyPoint.rotation = Quaternion.LookRotation(-point.outward);

		Beacon beacon = Make.Component<Beacon>("beacon", t);
		beacon.controlPoint = controlPoint;
		beacon.modelRenderer = beacon.gameObject.AddComponent<MeshRenderer>();
		beacon.modelColorSchemes = schemes;
		return controlPoint;
	}

	static Platform Platform(string name, Transform parent, Vector3 position, Vector3 direction, Material[] schemes) {
		Platform platform = Make.Component<Platform>(name, parent);
		Transform t = platform.transform;
		platform.position = position;
		platform.direction = direction;
		platform.bound = 1.5f;
		platform.priority = 0;
		// only the player's own platforms take taps (Platform.SetFaction); a neutral one is ground
		platform.disable = true;
		platform.colorSchemes = schemes;
		platform.lightRenderer = Make.Component<MeshRenderer>("lightRenderer", t);
		platform.lightTransform = platform.lightRenderer.transform;
		platform.selection = Make.Component<UICursor>("selection", t);

		ConstructionAnimation animation = Make.Component<ConstructionAnimation>("constructionAnimation", t);
		animation.constructionPlatform = Make.Object("constructionPlatform", animation.transform).transform;
		animation.heads = new ConstructionAnimation.ConstructionHead[0];
		animation.audioSource = animation.gameObject.AddComponent<AudioSource>();
		animation.headHeightRange = new Interval(0.5f, 1.5f);
		animation.headUpdateDelay = new Interval(0.5f, 1f);
		ConstructionLaser laser = Make.Component<ConstructionLaser>("laser", animation.transform);
		laser.meshFilter = laser.gameObject.AddComponent<MeshFilter>();
		laser.meshRendere = laser.gameObject.AddComponent<MeshRenderer>();
		laser.audioSource = laser.gameObject.AddComponent<AudioSource>();
		laser.effect = Make.Component<LocalParticleSystem>("effect", laser.transform);
		laser.effect.localParticleSystem = laser.effect.gameObject.AddComponent<ParticleSystem>();
		animation.laser = laser;
		platform.constructionAnimation = animation;
		return platform;
	}

	/// <summary>
	/// Three crystals around the point, each facing the control point: a harvester mines a unit
	/// in front of it.
	/// </summary>
	static MineralPoint MineralPoint(Transform parent, Vector3 centre, Vector3 position) {
		MineralPoint mineralPoint = Make.Component<MineralPoint>("mineralPoint", parent);
		mineralPoint.position = position;
		mineralPoint.maxMineralsPerCrystal = 500;
		Mesh[] meshes = { new Mesh(), new Mesh(), new Mesh() };
		Vector3 outward = (position - centre).normalized;
		Vector3 side = Vector3.Cross(Vector3.up, outward);
		Vector3[] offsets = { side * 1.5f, outward * 1.5f, -side * 1.5f };
		mineralPoint.crystals = new CrystalView[offsets.Length];
		for (int i = 0; i < offsets.Length; i++) {
			CrystalView crystal = Make.Component<CrystalView>("crystals[" + i + "]", mineralPoint.transform);
			crystal.position = position + offsets[i];
			Vector3 toCentre = centre - crystal.position;
			toCentre.y = 0f;
			crystal.rotation = Quaternion.LookRotation(toCentre);
			crystal.meshFilter = crystal.gameObject.AddComponent<MeshFilter>();
			crystal.meshes = meshes;
			crystal.miningOffset = new Vector3(0f, 0f, 1f);
			mineralPoint.crystals[i] = crystal;
		}
		return mineralPoint;
	}
}
