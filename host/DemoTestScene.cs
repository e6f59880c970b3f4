/// <summary>
/// The scene "DemoTest", a UI check that no code loads: the waiting and corporations screens
/// and the DemoTest component that shows them in turn.
/// </summary>
public static class DemoTestScene {
	public static void Build() {
		UIController ui = MenuScene.BuildUi();
		DemoTest demoTest = Make.Component<DemoTest>("DemoTest");
		demoTest.waitingScreen = MenuScene.BuildWaitingScreen(ui.transform);
		demoTest.corpatarionScreen = MenuScene.BuildCorporationsScreen(ui.transform);
	}
}
