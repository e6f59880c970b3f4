using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene flow, pause and the sound setting.
/// </summary>
public static class Game {
	public const string MAIN_MENU_SCENE = "Menu";
	private const string SOUND = "game.sound";

	public static bool debugMode;

	public static bool paused {
		get { return Time.timeScale == 0f; }
	}

	public static bool sound {
		get { return PlayerPrefs.GetInt(SOUND, 1) == 1; }
		set {
			PlayerPrefs.SetInt(SOUND, value ? 1 : 0);
			InitAudioListaner();
		}
	}

	public static void SetPause(bool pause) {
		Time.timeScale = pause ? 0f : 1f;
	}

	public static void InitAudioListaner() {
		AudioListener.volume = sound ? 1f : 0f;
	}

	public static void LoadScene(string name) {
		SceneManager.LoadScene(name);
	}

	public static void LoadMainMenu() {
		LoadScene(MAIN_MENU_SCENE);
	}

	/// <summary>
	/// The menu opens on the campaign map: MainMenuScreen.Start reads the start screen and resets it.
	/// </summary>
	public static void LoadDominationScreen() {
		MainMenuScreen.startScreen = MainMenuScreen.StartScreen.Domination;
		LoadMainMenu();
	}

	public static string GetSceneName() {
		return SceneManager.GetActiveScene().name;
	}
}
