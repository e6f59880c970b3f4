/*
 * Parses one typed line into words and dispatches on the first: it steps the engine, presses keys,
 * sends pause messages, forwards taps and gestures to MapTap, UiTap or Fingers, or prints the
 * state. It returns "" when a command succeeds, and otherwise the error or `show` text.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// The typed commands: what a player's fingers would give, and `show`.
/// </summary>
public static class Commands {
	public static string Run(string line) {
		// A null separator splits on any whitespace and empty entries are dropped, so "  tap  3 4
		// " gives ["tap", "3", "4"].
		string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
			return "";
		switch (words[0]) {
			case "wait":
				EngineLoop.Run(Number(words[1]));
				return "";
			case "key":
				// The parse ignores case, so "escape" matches KeyCode.Escape.
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
				Input.PressKey(key);
				// Pressing and releasing each get their own frame, so the game sees the key go
				// down and then up.
				EngineLoop.Step();
				Input.ReleaseKey(key);
				EngineLoop.Step();
				return "";
			case "background":
				EngineLoop.SendToAll("OnApplicationPause", true);
				return "";
			case "foreground":
				EngineLoop.SendToAll("OnApplicationPause", false);
				return "";
			case "show":
				return Show();
			case "tap":
				// A single word names a UI element; two numbers are a ground point X Z.
				if (words.Length == 2)
					return UiTap.Tap(words[1]);
				return MapTap.Tap(Number(words[1]), Number(words[2]));
			case "doubletap":
				return MapTap.DoubleTap(Number(words[1]), Number(words[2]));
			case "drag":
				return MapTap.Drag(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4]));
			case "pinch":
				Fingers.Pinch(Number(words[1]));
				return "";
			default:
				return "unknown command: " + words[0];
		}
	}

	public static string Show() {
		StringBuilder text = new StringBuilder();
		text.Append("scene: ").Append(EngineLoop.sceneName).Append('\n');
		ShowScreens.Print(text);
		ShowBattle.Print(text);
		return text.ToString().TrimEnd('\n');
	}

	private static float Number(string word) {
		// The invariant culture makes '.' the decimal point on any machine.
		return float.Parse(word, CultureInfo.InvariantCulture);
	}
}
