using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Two players over the Game Center stand-in: "alice" plays in this test process, "bob" in a host
/// program of his own (the peer), given commands on its input; his `show` is read from its output.
/// alice has the lower id, so she hosts the match. On Map2 alice's base is at (-22, 0), bob's at
/// (22, 0), the neutral point 1 at (0, 0).
/// </summary>
public class MultiplayerTests : HostFixture, IDisposable {
	private const string ME = "alice";
	private const string PEER = "bob";
	private const string POINTS_KEY = "scenario.multiplayer.statistics.points";

	private Peer peer;
	private readonly int port = FreePort();
	private readonly List<string> log = new List<string>();

	public MultiplayerTests() {
		EngineLoop.log = line => log.Add(line);
	}

	private static int FreePort() {
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	/// <summary>
	/// The other player: a host program of its own with its own port setting, player id and
	/// settings file. An unknown command, written after the others, marks where their output ends.
	/// </summary>
	private sealed class Peer : IDisposable {
		private readonly Process process;
		private readonly List<string> lines = new List<string>();
		private int marks;

		public Peer(string player, int port, string prefsPath) {
			ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\"");
			info.UseShellExecute = false;
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			info.Environment["GAMECENTER_PLAYER"] = player;
			info.Environment["GAMECENTER_PORT"] = port.ToString(CultureInfo.InvariantCulture);
			info.Environment["PLAYERPREFS_PATH"] = prefsPath;
			process = Process.Start(info);
			process.StandardInput.AutoFlush = true;
			process.OutputDataReceived += OnLine;
			process.ErrorDataReceived += OnLine;
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
		}

		private void OnLine(object sender, DataReceivedEventArgs e) {
			if (e.Data == null)
				return;
			lock (lines) {
				lines.Add(e.Data);
				Monitor.PulseAll(lines);
			}
		}

		public void Send(params string[] commands) {
			foreach (string command in commands)
				process.StandardInput.WriteLine(command);
		}

		/// <summary>
		/// Runs the commands and returns what they printed, once the program has done them.
		/// </summary>
		public string Run(params string[] commands) {
			string mark = "unknown command: mark" + (++marks);
			int from;
			lock (lines)
				from = lines.Count;
			Send(commands);
			Send(mark.Substring("unknown command: ".Length));
			DateTime deadline = DateTime.UtcNow.AddSeconds(60);
			lock (lines) {
				while (true) {
					int end = lines.IndexOf(mark, from);
					if (end >= 0)
						return string.Join("\n", lines.GetRange(from, end - from));
					if (DateTime.UtcNow > deadline || process.HasExited)
						throw new TimeoutException("the peer did not answer; its output:\n" + string.Join("\n", lines));
					Monitor.Wait(lines, 500);
				}
			}
		}

		public void Signal(string name) {
			using (Process kill = Process.Start("kill", "-" + name + " " + process.Id))
				kill.WaitForExit();
		}

		/// <summary>
		/// The player closes the program: its input ends, it saves its settings and its link drops.
		/// </summary>
		public void Quit() {
			process.StandardInput.Close();
			Assert.True(process.WaitForExit(20000));
		}

		public void Dispose() {
			if (!process.HasExited)
				process.Kill(true);
			process.Dispose();
		}
	}

	void IDisposable.Dispose() {
		EngineLoop.log = Console.WriteLine;
		if (peer != null)
			peer.Dispose();
		// the session's link ends with its object
		GameCenterMultiplayer gameCenter = UnityEngine.Object.FindObjectOfType<GameCenterMultiplayer>();
		if (gameCenter != null)
			UnityEngine.Object.DestroyImmediate(gameCenter.gameObject);
		Environment.SetEnvironmentVariable("GAMECENTER_PLAYER", null);
		Environment.SetEnvironmentVariable("GAMECENTER_PORT", null);
		File.Delete(prefsPath + ".peer");
		Dispose();
	}

	// this side

	private void Tap(string name) {
		Assert.Equal("", Run("tap " + name));
		Wait(0.1f);
	}

	private void TapAt(float x, float z) {
		Assert.Equal("", Run(FormattableString.Invariant($"tap {x} {z}")));
		Wait(0.1f);
	}

	private static T Find<T>() where T : UnityEngine.Object {
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	private static bool Shown<T>() where T : UIScreen {
		T screen = Find<T>();
		return screen != null && screen.show;
	}

	private static MultiplayerScenario scenario { get { return Find<MultiplayerScenario>(); } }
	private static Faction player { get { return PlayerContoller.Find().faction; } }
	private static Faction opponent { get { return scenario.factions.Single(f => f != player); } }

	private static bool Near(Vector3 point, float x, float z, float range) {
		return Vector2.Distance(new Vector2(point.x, point.z), new Vector2(x, z)) < range;
	}

	// both sides

	/// <summary>
	/// Both programs play the same time side by side: the peer runs `wait`, this side its frames.
	/// </summary>
	private void Both(float seconds) {
		peer.Send(FormattableString.Invariant($"wait {seconds}"));
		Wait(seconds);
		Assert.DoesNotContain("Exception", peer.Run());
	}

	private bool Until(Func<bool> condition, float seconds) {
		for (float time = 0f; time < seconds && !condition(); time += 0.5f)
			Both(0.5f);
		return condition();
	}

	private string PeerRun(params string[] commands) {
		string output = peer.Run(commands);
		Assert.DoesNotContain("off the screen", output);
		Assert.DoesNotContain("no UI element", output);
		Assert.DoesNotContain("Exception", output);
		return output;
	}

	private string PeerShow() {
		return PeerRun("show");
	}

	/// <summary>
	/// The element lines of the peer's own faction, or of its opponent's (this side's).
	/// </summary>
	private static List<string> PeerFaction(string show, bool own) {
		List<string> elements = new List<string>();
		bool inside = false;
		foreach (string line in show.Split('\n')) {
			if (line.StartsWith("faction "))
				inside = line.Contains("(player)") == own;
			else if (!line.StartsWith("  "))
				inside = false;
			else if (inside)
				elements.Add(line.Trim());
		}
		return elements;
	}

	private static string PeerFactionLine(string show, bool own) {
		return show.Split('\n').Single(line => line.StartsWith("faction ") && line.Contains("(player)") == own);
	}

	private static List<Vector2> Positions(List<string> elements, string kind) {
		List<Vector2> positions = new List<Vector2>();
		foreach (string element in elements) {
			Match match = Regex.Match(element, "^" + Regex.Escape(kind) + " .*?\\((-?[0-9.]+), (-?[0-9.]+)\\)");
			if (match.Success)
				positions.Add(new Vector2(float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture)));
		}
		return positions;
	}

	/// <summary>
	/// Both programs start on the main menu; the peer's settings file holds `peerPrefs`.
	/// </summary>
	private void StartBoth(string peerPrefs = "") {
		Environment.SetEnvironmentVariable("GAMECENTER_PLAYER", ME);
		Environment.SetEnvironmentVariable("GAMECENTER_PORT", port.ToString(CultureInfo.InvariantCulture));
		string peerPrefsPath = prefsPath + ".peer";
		File.WriteAllText(peerPrefsPath, peerPrefs);
		peer = new Peer(PEER, port, peerPrefsPath);
		Start("Boot");
		peer.Run("wait 1");
		Wait(1f);
	}

	/// <summary>
	/// Both tap the Multiplayer button and sign in; the multiplayer screen opens on both sides.
	/// </summary>
	private void OpenMultiplayerScreens() {
		Tap("MainMenuScreen/multiplayerButton");
		PeerRun("tap MainMenuScreen/multiplayerButton");
		Assert.True(Until(() => Shown<MultiplayerScreen>(), 5f));
		Both(0.5f);
		Assert.Contains("screen MultiplayerScreen", PeerShow());
	}

	private bool playing {
		get {
			// the scenario has started: the player's own base is there
			return EngineLoop.sceneName == "Map2" && scenario != null && scenario.factions != null && Shown<HUD>()
				&& player.elements.Count > 0 && !Shown<FinalScreen>();
		}
	}

	/// <summary>
	/// Both look for a match from the multiplayer screen; it starts on both sides.
	/// </summary>
	private void FindMatch() {
		Tap("MultiplayerScreen/findMatchButton");
		PeerRun("tap MultiplayerScreen/findMatchButton");
		Assert.True(Until(() => playing, 20f));
		Assert.True(Until(() => PeerShow().Contains("screen HUD"), 5f));
	}

	/// <summary>
	/// After the end of a match, both close the statistics and are back on the main menu.
	/// </summary>
	private void BackToMenu() {
		Assert.True(Until(() => Shown<StatisticsScreen>() && PeerShow().Contains("screen statisticsScreen"), 5f));
		Tap("statisticsScreen/buttonDone");
		PeerRun("tap statisticsScreen/buttonDone");
		Assert.True(Until(() => EngineLoop.sceneName == "Menu" && PeerShow().StartsWith("scene: Menu\nscreen MainMenuScreen"), 10f), PeerShow());
		Assert.True(Shown<MainMenuScreen>());
	}

	private void NoExceptions() {
		Assert.DoesNotContain(log, line => line.Contains("Exception"));
	}

	private string finalMessage { get { return Find<FinalScreen>().message.labelView.text; } }

	[Fact]
	public void SignInShowsWaitingThenTheScreenWithRankAndRatingFailsWithAMessageAndIsAutomaticAtTheNextStart() {
		// no player name: the sign-in fails
		Environment.SetEnvironmentVariable("GAMECENTER_PLAYER", "");
		Start("Boot");
		Wait(1f);
		Tap("MainMenuScreen/multiplayerButton");
		Assert.True(Shown<WaitingScreen>());
		Assert.Equal("Connecting", Find<WaitingScreen>().textLabel.text);
		Wait(1f);
		Assert.Contains("screen InfoScreen\n  text InfoScreen/textLabel \"Google Play Games authentication failed.\"", Run("show"));
		Tap("InfoScreen/closeButton");
		Wait(0.5f);
		Assert.True(Shown<MainMenuScreen>());
		Assert.False(Find<MultiplayerScreen>().autoAuthentication);

		// signed in: 22 rating points of 40 give the rank 2 of 0..4 and 2.75 of 5 indicators
		Environment.SetEnvironmentVariable("GAMECENTER_PLAYER", ME);
		MultiplayerScenario.points = 22;
		Restart();
		Wait(1f);
		Tap("MainMenuScreen/multiplayerButton");
		Assert.Equal("Connecting", Find<WaitingScreen>().textLabel.text);
		Wait(1f);
		MultiplayerScreen screen = Find<MultiplayerScreen>();
		Assert.True(screen.show);
		Assert.True(screen.isAuthenticated);
		Assert.Contains("view MultiplayerScreen/rankView/iconView Rank2", Run("show"));
		Assert.Equal(new[] { 0, 0, 1, 2, 2 }, screen.ratingBar.indicators.Select(i => i.state).ToArray());
		Assert.True(screen.autoAuthentication);

		// the next start signs in by itself: the button opens the screen at once
		Restart();
		Wait(1f);
		Assert.True(Find<MultiplayerScreen>().isAuthenticated);
		Tap("MainMenuScreen/multiplayerButton");
		Assert.False(Shown<WaitingScreen>());
		Wait(0.5f);
		Assert.True(Shown<MultiplayerScreen>());
		NoExceptions();
	}

	[Fact]
	public void PlayersFindEachOtherCancelTheSearchAndAcceptAnInviteEvenInsideABattle() {
		StartBoth();
		OpenMultiplayerScreens();

		// a search nobody answers is cancelled: back to the screen
		Tap("MultiplayerScreen/findMatchButton");
		Both(0.5f);
		Assert.Equal("Searching for opponent", Find<WaitingScreen>().textLabel.text);
		Tap("WaitingScreen/animatedLayer/cancelButton");
		Assert.True(Until(() => Shown<MultiplayerScreen>(), 2f));
		Both(1f);
		Assert.False(Shown<WaitingScreen>());

		// both search: they find each other and the match starts on both sides
		FindMatch();
		Assert.Equal("Map2", Find<MultiplayerMatch>().mapName);
		Assert.StartsWith("scene: Map2", PeerShow());
		PeerRun("tap HUD/menuButton", "wait 0.2", "tap menuScreen/quitButton");
		BackToMenu();

		// in a single-player battle, an invite quits the battle to the menu and joins the match
		Tap("MainMenuScreen/customGameButton");
		Wait(0.5f);
		Tap("CustomGameScreen/startButton");
		Wait(3f);
		Assert.Equal("Map2", EngineLoop.sceneName);
		Assert.NotNull(Find<CustomScenario>());
		PeerRun("tap MainMenuScreen/multiplayerButton", "wait 0.5", "tap MultiplayerScreen/invitePlayerButton");
		List<string> scenes = new List<string>();
		Assert.True(Until(() => {
			if (scenes.Count == 0 || scenes[scenes.Count - 1] != EngineLoop.sceneName)
				scenes.Add(EngineLoop.sceneName);
			return playing;
		}, 20f));
		Assert.Equal(new[] { "Map2", "Menu", "Map2" }, scenes);
		Assert.True(Until(() => PeerShow().Contains("screen HUD"), 5f));
		NoExceptions();
	}

	[Fact]
	public void BothPlayTheHostsMapAndSeeEachOthersElementsPointsAndUpgradesAndWaitForASilentOpponent() {
		StartBoth();
		OpenMultiplayerScreens();
		FindMatch();

		// the host's map on both sides, each with its own base and the other's mirrored
		Assert.Equal("Map2", EngineLoop.sceneName);
		Assert.Equal("Map2", Find<MultiplayerMatch>().mapName);
		Assert.Contains(player.elements, e => e is Refinery && Near(e.position, -25.5f, 3.5f, 0.1f));
		Assert.Contains(player.elements, e => e is Unit && Near(e.position, -16f, 0f, 0.5f));
		Assert.True(Until(() => opponent.elements.Any(e => e is UnitAvatar) && opponent.elements.Any(e => e is HarvesterAvatar), 3f));
		HarvesterAvatar bobsHarvester = (HarvesterAvatar)opponent.elements.Single(e => e is HarvesterAvatar);
		Vector3 harvesterStart = bobsHarvester.position;
		Assert.Contains(opponent.elements, e => e is StructureAvatar && e.name == "Refinery" && Near(e.position, 25.5f, 3.5f, 0.1f));
		Assert.Contains(opponent.elements, e => e is UnitAvatar && Near(e.position, 16f, 0f, 0.5f));
		string show = PeerShow();
		Assert.StartsWith("scene: Map2", show);
		Assert.Contains("Refinery (25.5, 3.5) health 100%", PeerFaction(show, true));
		Assert.Contains("Unit Wheels+Gun Free (16, 0) health 100%", PeerFaction(show, true));
		Assert.Contains(PeerFaction(show, false), e => e.StartsWith("Refinery (-25.5, 3.5)"));
		Assert.Contains(Positions(PeerFaction(show, false), "Unit"), p => Vector2.Distance(p, new Vector2(-16f, 0f)) < 0.5f);

		// bob builds a factory and sends his unit forward; alice gets a second unit and takes the
		// neutral point with both
		PeerRun("tap 18.5 3.5", "wait 0.2", "tap buildingScreen/buildingsButtons[1]", "tap 16 0", "wait 0.1", "tap 10 0");
		player.constructor.ConstructUnit(new Vector3(-16f, 0f, 1.5f), Quaternion.identity, 0, 0);
		Wait(0.2f);
		Tap("HUD/selectionButton");
		TapAt(-1f, 0f);
		Both(4f);
		UnitAvatar bobsUnit = (UnitAvatar)opponent.elements.Single(e => e is UnitAvatar);
		Assert.True(Near(bobsUnit.position, 10f, 0f, 1f));
		Assert.True(Until(() => Positions(PeerFaction(PeerShow(), false), "Unit").Count(p => Vector2.Distance(p, new Vector2(-1f, 0f)) < 3f) == 2, 3f));
		// the harvesters' mirrors follow them (a mirror is a moment behind: compared until they meet)
		bool moved = false;
		Assert.True(Until(() => {
			moved |= !Near(bobsHarvester.position, harvesterStart.x, harvesterStart.z, 0.5f);
			string now = PeerShow();
			Vector2 bobsOwn = Positions(PeerFaction(now, true), "Harvester").Single();
			Vector2 mirror = Positions(PeerFaction(now, false), "Harvester").Single();
			return Near(bobsHarvester.position, bobsOwn.x, bobsOwn.y, 0.5f)
				&& Near(player.elements.Single(e => e is Harvester).position, mirror.x, mirror.y, 0.5f) && moved;
		}, 6f));
		ControlPoint neutral = Map.Find().controlPoints[1];
		Assert.True(Until(() => neutral.faction == player, 10f));
		Assert.True(Until(() => PeerFactionLine(PeerShow(), false).Contains("points 0 1"), 3f));
		Assert.Contains(opponent.elements, e => e is StructureAvatar && e.name == "Factory" && Near(e.position, 18.5f, 3.5f, 0.1f));

		// bob's factory is ready: an armory next; alice's units go for bob's unit, which falls on both sides
		Assert.True(Until(() => PeerFaction(PeerShow(), true).Contains("Factory (18.5, 3.5) health 100%"), 5f));
		PeerRun("tap 18.5 -3.5", "wait 0.2", "tap buildingScreen/buildingsButtons[3]");
		Tap("HUD/miniMapController");
		Both(1f);
		Tap("HUD/selectionButton");
		TapAt(10f, 0f);
		Assert.True(Until(() => !bobsUnit.alive, 10f));
		Assert.DoesNotContain(opponent.elements, e => e is UnitAvatar);
		Assert.Contains(player.elements, e => e is Unit && e.heathRate < 1f);
		Assert.True(Until(() => !PeerFaction(PeerShow(), true).Any(e => e.StartsWith("Unit ")), 2f));
		Assert.Equal(2, Positions(PeerFaction(PeerShow(), false), "Unit").Count);

		// bob upgrades his weapons at the armory: alice's mirror of his faction gets them too
		Assert.True(Until(() => PeerFaction(PeerShow(), true).Contains("Armory (18.5, -3.5) health 100%")
			&& int.Parse(Regex.Match(PeerFactionLine(PeerShow(), true), "resources ([0-9]+)").Groups[1].Value) >= 100, 30f));
		Assert.Equal(0, opponent.upgradesController.weaponsUpgrade.level);
		PeerRun("tap HUD/upgradesButton", "wait 0.2", "tap upgradesScreen/upgradesButtons[0]", "wait 0.1", "tap upgradesScreen/closeButton");
		Assert.True(Until(() => opponent.upgradesController.weaponsUpgrade.level == 1, 8f));
		Assert.Equal(0, player.upgradesController.weaponsUpgrade.level);

		// bob's program stops: alice's game waits for him, and goes on when he is back
		peer.Signal("STOP");
		Wait(4f);
		Assert.True(Shown<WaitingScreen>());
		Assert.Equal("Waiting for opponent", Find<WaitingScreen>().textLabel.text);
		Assert.True(Game.paused);
		peer.Signal("CONT");
		Both(1.5f);
		Assert.False(Shown<WaitingScreen>());
		Assert.True(Shown<HUD>());
		Assert.False(Game.paused);
		NoExceptions();
	}

	[Fact]
	public void TakingTheLastPointSurrenderOrLeavingEndsTheMatchOnBothSidesWithRatingPointsAndBothReturnToTheMenu() {
		StartBoth("int\t" + POINTS_KEY + "\t3\n");
		OpenMultiplayerScreens();

		// bob gives up his refinery and sends his unit away; alice's unit takes his point: she wins
		FindMatch();
		PeerRun("tap 25.5 3.5", "wait 0.2", "tap structureScreen/removeButton", "tap 16 0", "wait 0.1", "tap 12 8");
		Unit unit = (Unit)player.elements.Single(e => e is Unit);
		unit.MoveTo(new Vector3(22f, 0f, 0f));
		Assert.True(Until(() => scenario.completed, 30f));
		Assert.Same(player, Map.Find().controlPoints[2].faction);
		Assert.Equal("VICTORY", finalMessage);
		Assert.True(Until(() => PeerShow().Contains("\"DEFEAT\""), 2f));
		Assert.Equal(2, MultiplayerScenario.points);
		BackToMenu();

		// bob surrenders from the pause menu: alice wins
		OpenMultiplayerScreens();
		FindMatch();
		PeerRun("tap HUD/menuButton", "wait 0.2", "tap menuScreen/quitButton");
		Assert.True(Until(() => scenario.completed, 3f));
		Assert.Equal("VICTORY", finalMessage);
		Assert.True(Until(() => PeerShow().Contains("\"DEFEAT\""), 2f));
		Assert.Equal(4, MultiplayerScenario.points);
		BackToMenu();

		// bob leaves in the middle of a match: alice is told and wins a point
		OpenMultiplayerScreens();
		FindMatch();
		peer.Quit();
		for (int i = 0; i < 20 && !scenario.completed; i++)
			Wait(0.5f);
		Assert.Equal("Opponent left the game", finalMessage);
		Assert.Equal(5, MultiplayerScenario.points);
		for (int i = 0; i < 10 && !Shown<StatisticsScreen>(); i++)
			Wait(0.5f);
		Tap("statisticsScreen/buttonDone");
		Wait(2f);
		Assert.Equal("Menu", EngineLoop.sceneName);

		// bob lost twice: 3 - 1 - 1
		Assert.Contains("int\t" + POINTS_KEY + "\t1", File.ReadAllLines(prefsPath + ".peer"));
		NoExceptions();
	}
}
