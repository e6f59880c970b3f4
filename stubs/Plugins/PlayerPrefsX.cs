// Stand-in for the outside script PlayerPrefsX: int and string arrays kept in PlayerPrefs.
using UnityEngine;

public static class PlayerPrefsX {
	// Each array is kept as its length under the key and its items under key + "." + index.
	public static int[] GetIntArray(string key) {
		int[] values = new int[PlayerPrefs.GetInt(key, 0)];
		for (int i = 0; i < values.Length; i++)
			values[i] = PlayerPrefs.GetInt(key + "." + i);
		return values;
	}

	public static bool SetIntArray(string key, int[] values) {
		PlayerPrefs.SetInt(key, values.Length);
		for (int i = 0; i < values.Length; i++)
			PlayerPrefs.SetInt(key + "." + i, values[i]);
		return true;
	}

	public static string[] GetStringArray(string key) {
		string[] values = new string[PlayerPrefs.GetInt(key, 0)];
		for (int i = 0; i < values.Length; i++)
			values[i] = PlayerPrefs.GetString(key + "." + i);
		return values;
	}

	public static bool SetStringArray(string key, string[] values) {
		PlayerPrefs.SetInt(key, values.Length);
		for (int i = 0; i < values.Length; i++)
			PlayerPrefs.SetString(key + "." + i, values[i]);
		return true;
	}
}
