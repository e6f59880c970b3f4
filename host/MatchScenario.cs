using UnityEngine;

/// <summary>
/// The scenario of a two-player match over the network (ScenarioLoader.id 2), with the manager
/// that mirrors each side's elements on the other.
/// </summary>
public static class MatchScenario {
	public static MultiplayerScenario Prefab(Faction[] factionPrefabs) {
		MultiplayerScenario scenario = Make.Prefab<MultiplayerScenario>("MultiplayerScenario");
		scenario.factionPrefabs = factionPrefabs;
		scenario.syncElementsManager = scenario.gameObject.AddComponent<SyncElementsManager>();
		return scenario;
	}
}
