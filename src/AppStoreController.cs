using System;
using UnityEngine;

/// <summary>
/// Opens the game's store page or the maker's page. The addresses are settings: the environment
/// variables APPSTORE_URL and MOREGAMES_URL.
/// </summary>
public static class AppStoreController {
	public static void OpenApp() {
		Application.OpenURL(Setting("APPSTORE_URL", "https://example.com/app"));
	}

	public static void OpenMoreGames() {
		Application.OpenURL(Setting("MOREGAMES_URL", "https://example.com/games"));
	}

	private static string Setting(string name, string fallback) {
		string value = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(value) ? fallback : value;
	}
}
