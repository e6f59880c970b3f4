using UnityEngine;

/// <summary>
/// Every scene that the game loads, built in code.
/// </summary>
public static class Scenes {
	public static void RegisterAll() {
		EngineLoop.RegisterScene("Boot", BootScene.Build);
		EngineLoop.RegisterScene("Menu", MenuScene.Build);
		EngineLoop.RegisterScene("Map2", BattleScenes.Map2);
		EngineLoop.RegisterScene("Map4", BattleScenes.Map4);
		EngineLoop.RegisterScene("Tutorial", TutorialScene.Build);
		EngineLoop.RegisterScene("DemoTest", DemoTestScene.Build);
		EngineLoop.RegisterScene("Demo", DemoScene.Build);
		MenuData.RegisterResources();
	}
}
