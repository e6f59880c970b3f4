using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// The menu's game data: factions and their colours, the custom game's and the campaign's maps,
/// the campaign's resources, the sound manager and the rank icons. Art is a blank placeholder.
/// </summary>
public static class MenuData {
	public static readonly string[] factionNames = { "Blue", "Red", "Green", "Yellow" };
	public static readonly Color[] factionColors = {
		new Color(0.2f, 0.4f, 1f), new Color(1f, 0.2f, 0.2f), new Color(0.2f, 0.9f, 0.3f), new Color(1f, 0.9f, 0.2f)
	};
	public static readonly string[] modeNames = { "PvE", "PvEvE", "PvEE", "EvE", "EvEvE", "EvEE" };
	public static readonly string[] difficultyNames = { "Easy", "Normal", "Hard" };

	// Battle scenes, one per map: name and players.
	public static readonly string[] mapNames = { "Map2", "Map4" };
	public static readonly int[] mapPlayers = { 2, 4 };

	// The campaign: one area per faction, each a capital and two tiles. The resource sets (capital
	// first) are shuffled over the areas when a campaign begins. A battle starts with 100 and the
	// resources of the zones held (300 with the capital alone); a capital gives half a technology
	// level, a tile three quarters, so the whole map gives the research tree's eight levels.
	public const int AREA_TILES = 3;
	public static readonly int[][] setResources = { new[] { 200, 25, 25 }, new[] { 200, 50, 25 }, new[] { 200, 25, 50 }, new[] { 200, 50, 50 } };
	public static readonly float[] tileResearch = { 0.5f, 0.75f, 0.75f };
	// Maps by tier (indices into mapNames): the zones next to the capital are fought on the small map.
	public static readonly int[][] tierMaps = { new[] { 0 }, new[] { 0, 1 }, new[] { 1 }, new[] { 1 } };
	// The research tree, in the order of DominationGameData.technologyDescription.
	public static readonly Scenario.Construction[] research = {
		Scenario.Construction.TracksLab, Scenario.Construction.CannonLab, Scenario.Construction.Armory, Scenario.Construction.Turret,
		Scenario.Construction.Airport, Scenario.Construction.RocketLab, Scenario.Construction.MechLab, Scenario.Construction.LaserLab
	};
	public const string TUTORIAL_MAP = "Tutorial";

	public const string SOUND_MANAGER = "SoundManager";
	public const int RANKS = 5;

	/// <summary>
	/// What the game loads by name: the sound manager (SoundManager.Find) and the rank icons.
	/// </summary>
	public static void RegisterResources() {
		Resources.Register(SOUND_MANAGER, SoundManagerPrefab().gameObject);
		for (int i = 0; i < RANKS; i++)
			Resources.Register("Rank" + i, Texture("Rank" + i));
	}

	public static Faction[] Factions() {
		Faction[] factions = new Faction[factionNames.Length];
		for (int i = 0; i < factions.Length; i++) {
			factions[i] = Make.Prefab<Faction>(factionNames[i]);
			factions[i].colorSchemeId = i;
			factions[i].color = factionColors[i];
			factions[i].miniMapColor = factionColors[i];
		}
		return factions;
	}

	public static CustomGameData.Map[] CustomMaps() {
		CustomGameData.Map[] maps = new CustomGameData.Map[mapNames.Length];
		for (int i = 0; i < maps.Length; i++) {
			maps[i] = new CustomGameData.Map();
			maps[i].name = mapNames[i];
			maps[i].icon = Texture(mapNames[i]);
			maps[i].playersCount = mapPlayers[i];
		}
		return maps;
	}

	public static List<DominationGameData.Map> DominationMaps() {
		List<DominationGameData.Map> maps = new List<DominationGameData.Map>();
		for (int i = 0; i < mapNames.Length; i++) {
			DominationGameData.Map map = new DominationGameData.Map();
			map.name = mapNames[i];
			map.players = mapPlayers[i];
			maps.Add(map);
		}
		return maps;
	}

	public static DominationGameData.MapsSet[] MapsSets() {
		DominationGameData.MapsSet[] sets = new DominationGameData.MapsSet[tierMaps.Length];
		for (int i = 0; i < sets.Length; i++) {
			sets[i] = new DominationGameData.MapsSet();
			sets[i].name = "Tier" + i;
			sets[i].mapsIndexs = new List<int>(tierMaps[i]);
		}
		return sets;
	}

	/// <summary>
	/// Plain structures named as the battle factions' own, which the campaign unlocks one a
	/// technology level.
	/// </summary>
	public static List<Structure> ResearchTree() {
		List<Structure> tree = new List<Structure>();
		foreach (Scenario.Construction construction in research) {
			Structure structure = Make.Prefab<Structure>(BattleData.structureNames[(int)construction]);
			structure.title = BattleData.structureTitles[(int)construction];
			tree.Add(structure);
		}
		return tree;
	}

	public static List<MultiplayerMatch.Map> MatchMaps() {
		MultiplayerMatch.Map map = new MultiplayerMatch.Map();
		map.name = mapNames[0];
		map.players = mapPlayers[0];
		return new List<MultiplayerMatch.Map> { map };
	}

	/// <summary>
	/// One set per area, shuffled over the areas when a campaign begins.
	/// </summary>
	public static List<DominationMap.MapResourcesSet> ResourcesSets() {
		List<DominationMap.MapResourcesSet> sets = new List<DominationMap.MapResourcesSet>();
		for (int i = 0; i < setResources.Length; i++) {
			DominationMap.MapResourcesSet set = new DominationMap.MapResourcesSet();
			set.elements = new List<DominationMap.MapResources>();
			for (int t = 0; t < AREA_TILES; t++) {
				DominationMap.MapResources resources = new DominationMap.MapResources();
				resources.resources = setResources[i][t];
				resources.research = tileResearch[t];
				set.elements.Add(resources);
			}
			sets.Add(set);
		}
		return sets;
	}

	/// <summary>
	/// A material per faction colour, in faction order.
	/// </summary>
	public static Material[] ColorSchemes() {
		Material[] materials = new Material[factionNames.Length];
		for (int i = 0; i < materials.Length; i++)
			materials[i] = Material(factionNames[i], factionColors[i]);
		return materials;
	}

	public static Material Material(string name, Color color) {
		Material material = new Material(Shader.Find("Unlit/Color"));
		material.name = name;
		material.color = color;
		return material;
	}

	public static Texture2D Texture(string name) {
		Texture2D texture = new Texture2D(64, 64);
		texture.name = name;
		return texture;
	}

	/// <summary>
	/// The music mixer with its snapshots, two sources for one-shot sounds, two positional ones,
	/// and a clip for each SoundManager.Sound.
	/// </summary>
	public static SoundManager SoundManagerPrefab() {
		SoundManager manager = Make.Prefab<SoundManager>(SOUND_MANAGER);
		Transform root = manager.transform;
		SoundSnapshot[] snapshots = new SoundSnapshot[2];
		for (int i = 0; i < snapshots.Length; i++) {
			GameObject go = Make.Object("soundSnapshots[" + i + "]", root);
			snapshots[i] = go.AddComponent<SoundSnapshot>();
			snapshots[i].audioSource = go.AddComponent<AudioSource>();
		}
		manager.audioSources = new AudioSource[] { manager.gameObject.AddComponent<AudioSource>(), manager.gameObject.AddComponent<AudioSource>() };
		manager.soundSnapshots = snapshots;
		manager.audioMixer = new AudioMixer();
		manager.menuSnapshot = Snapshot("Menu");
		manager.gameSnapshot = Snapshot("Game");
		manager.gamePauseSnapshot = Snapshot("GamePause");
		manager.battleSnapshot = Snapshot("Battle");
		manager.battlePauseSnapshot = Snapshot("BattlePause");
		string[] sounds = Enum.GetNames(typeof(SoundManager.Sound));
		manager.clips = new AudioClip[sounds.Length];
		for (int i = 0; i < sounds.Length; i++)
			manager.clips[i] = AudioClip.Create(sounds[i], 4410, 1, 44100, false);
		return manager;
	}

	private static AudioMixerSnapshot Snapshot(string name) {
		AudioMixerSnapshot snapshot = new AudioMixerSnapshot();
		snapshot.name = name;
		return snapshot;
	}
}
