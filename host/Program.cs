using System;
using UnityEngine;

/// <summary>
/// The start program: plays the engine's part. It starts the scene "Boot" (or the one named on
/// the command line), then runs the typed commands, one a line, until the input ends or the game
/// quits.
/// </summary>
public static class Program {
	public static void Main(string[] args) {
		Scenes.RegisterAll();
		EngineLoop.LoadFirstScene(args.Length > 0 ? args[0] : "Boot");
		string line;
		while (!EngineLoop.quit && (line = Console.ReadLine()) != null) {
			string output = Commands.Run(line);
			if (output.Length > 0)
				Console.WriteLine(output);
		}
		PlayerPrefs.Save();
	}
}
