/// <summary>
/// The first scene: its Boot component loads the menu.
/// </summary>
public static class BootScene {
	public static void Build() {
		Boot boot = Make.Component<Boot>("Boot");
		boot.sceneName = Game.MAIN_MENU_SCENE;
	}
}
