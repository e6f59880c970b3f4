using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: each test gets a fresh engine and its own PlayerPrefs file, and gives its
/// input through the commands that the host runs.
/// </summary>
public abstract class HostFixture : IDisposable {
	protected readonly string prefsPath;

	protected HostFixture() {
		prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
		Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefsPath);
		EngineLoop.Reset();
		PlayerPrefs.Reload();
		UnityEngine.Random.InitState(1);
		Scenes.RegisterAll();
	}

	protected void Start(string scene) {
		EngineLoop.LoadFirstScene(scene);
	}

	protected string Run(string command) {
		return Commands.Run(command);
	}

	protected void Wait(float seconds) {
		EngineLoop.Run(seconds);
	}

	/// <summary>
	/// The program ends and starts again: the saved settings are read back from the file.
	/// </summary>
	protected void Restart(string scene = "Boot") {
		PlayerPrefs.Save();
		EngineLoop.Reset();
		PlayerPrefs.Reload();
		Scenes.RegisterAll();
		Start(scene);
	}

	public void Dispose() {
		EngineLoop.Reset();
		File.Delete(prefsPath);
	}
}
