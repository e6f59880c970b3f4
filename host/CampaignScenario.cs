using UnityEngine;

/// <summary>
/// The campaign's battle scenario (ScenarioLoader.id 1), made as a prefab for each battle scene:
/// the battle factions by campaign id, the computer opponents by tier, and the campaign data with
/// the menu's research tree (matched by name against the factions' structures).
/// </summary>
public static class CampaignScenario {
	public static DominationScenario Make(Material[] schemes) {
		DominationScenario scenario = global::Make.Prefab<DominationScenario>("DominationScenario");
		scenario.factionPrefabs = BattleData.Factions(schemes);
		scenario.botControllerPrefabs = AiPrefabs.Make();
		scenario.data = global::Make.Component<DominationGameData>("data", scenario.transform);
		scenario.data.factions = scenario.factionPrefabs;
		scenario.data.researchTree = MenuData.ResearchTree();
		return scenario;
	}
}
