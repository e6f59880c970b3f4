/*
 * Main menu that routes button clicks to sub-screens, zooming the space scene in when one opens
 * and out when it closes. On start it chooses which screen to show first. A StartScreen value
 * stored in PlayerPrefs can make the next load of this menu open straight into the domination
 * screen; the value is reset once used. The multiplayer path signs in first behind a waiting
 * screen and shows an info message on failure. Releasing Escape opens the quit dialog.
 */
using UnityEngine;

public class MainMenuScreen : UIScreen {
	public enum StartScreen {
        Default,
		Domination
	}
	
	private const string START_SCREEN = "main.menu.screen";
    /// <summary>
    /// Stored as an int under START_SCREEN; a missing key reads as 0, which is Default.
    /// </summary>
    public static StartScreen startScreen {
        get {
            return (StartScreen)PlayerPrefs.GetInt(START_SCREEN, 0);
        }
        set {
            PlayerPrefs.SetInt(START_SCREEN, (int)value);
        }
    }
	
	public CustomGameScreen customGameScreen;
	public DominationScreen dominationScreen;
	public CorporationsScreen corporationScreen;
	public MultiplayerScreen multiplayerScreen;
	public ConfirmScreen rateScreen;
	public ConfirmScreen quitScreen;
	public WaitingScreen waitingScreen;
	public InfoScreen infoScreen;
	public UIText versionLabel;
	public Material mainMaterial;
	public SpaceScene spaceScene;
	public UIButton dominationButton;
	public UIButton customGameButton;
	public UIButton multiplayerButton;
	public UIButton moreGamesButton;
	public string versionText = "MechCom 2 v1.1";
	private const string RATE_COMPLETED = "game.rate.completed";
	private const int RATE_GAMES_COUNT = 10;
	private SoundManager soundManager;
	private const string CONNECTING = "Connecting";
	private const string GPG_AUTHENTICATION_FAILED = "Google Play Games authentication failed.";
	private const string GC_AUTHENTICATION_FAILED = "Game Center authentication failed.";
	
	void Start () {
		Game.SetPause(false);
		Game.InitAudioListaner();
		versionLabel.text = versionText;
		customGameButton.onClicked += OnCustomGameClicked;
		dominationButton.onClicked += OnDominationButtonClicked;
		multiplayerButton.onClicked += OnMultiplayerButtonClicked;
		moreGamesButton.onClicked += OnMoreGamesClicked;
		multiplayerScreen.onClosed += (UIScreen a) => {
			spaceScene.ZoonOut();
			Show();
		};
		customGameScreen.onClosed += (UIScreen a) => {
			spaceScene.ZoonOut();
			Show();
		};
		dominationScreen.onClosed += (UIScreen a) => {
			spaceScene.ZoonOut();
			Show();
		};
		corporationScreen.onClosed += (UIScreen a) => {
			Show();
		};
		// The selected corporation index is passed straight to the domination screen as its
		// scenario id.
		corporationScreen.onCorporationSelected += (CorporationsScreen screen, int index) => {
			spaceScene.ZoomInPlanet(true);
			dominationScreen.Show(index);
		};
		quitScreen.onCancelClicked += (ConfirmScreen a) => {
			Show();		
		};
		quitScreen.onConfirmClicked += (ConfirmScreen a) => {
			Application.Quit();
		};
		rateScreen.onCancelClicked += (ConfirmScreen a) => {
			Show();
		};
		rateScreen.onConfirmClicked += (ConfirmScreen a) => {
			Show();
			AppStoreController.OpenApp();
		};
		soundManager = SoundManager.Find();
		soundManager.SetMenuTheme();
		// Order of checks: a pending Domination request wins and is reset to Default so it fires
		// once. Otherwise the rate prompt is shown at most once, when Player.lastGameResult is
		// true and at least 10 games were played. RATE_COMPLETED is written at once, so the prompt
		// never returns even if it is dismissed.
		if(startScreen == StartScreen.Domination) {
			startScreen = StartScreen.Default;
			spaceScene.ZoomInPlanet(false);
			dominationScreen.Show(DominationScenario.id);
		} else if(PlayerPrefs.HasKey(RATE_COMPLETED)) {
			Show();
		} else if(Player.lastGameResult && Player.gamesPlayed >= RATE_GAMES_COUNT) {
			rateScreen.Show();
			PlayerPrefs.SetInt(RATE_COMPLETED, 1);
		} else {
			Show();
		}
	}
	
	/// <summary>
	/// Already signed in goes straight to the screen; otherwise the waiting screen runs
	/// MultiplayerAuthenticate as its callback.
	/// </summary>
	private void OnMultiplayerButtonClicked (UIButton button) {
		if(multiplayerScreen.isAuthenticated) {
			spaceScene.ZoomInPlanet(true);
			multiplayerScreen.Show();
		} else {
			waitingScreen.ShowWithCallback(MultiplayerAuthenticate, CONNECTING, false, true);	
		}
	}
	
	/// <summary>
	/// The handler is added before Authenticate(false) so the result is caught; false keeps
	/// MultiplayerScreen from adding its own auto handler.
	/// </summary>
	private void MultiplayerAuthenticate () {
		multiplayerScreen.onAuthenticate += OnMultiplayerScreenAuthenticate;
		multiplayerScreen.Authenticate(false);
	}
	
	/// <summary>
	/// Unsubscribes first, so one attempt gets one response. On success, autoAuthentication is
	/// saved so MultiplayerScreen.Start signs in by itself on later loads. Services are started
	/// only after the screen's appear animation has finished.
	/// </summary>
	private void OnMultiplayerScreenAuthenticate (MultiplayerScreen screen, bool success) {
		screen.onAuthenticate -= OnMultiplayerScreenAuthenticate;
		if(success) {
			multiplayerScreen.autoAuthentication = true;
			spaceScene.ZoomInPlanet(true);
			multiplayerScreen.onScreenAppeared += OnMultiplayerScreenAppeared;
			multiplayerScreen.Show();
		} else {
			infoScreen.onClosed += OnAuthenticateInfoScreenClosed;
			infoScreen.ShowWithMessage(GPG_AUTHENTICATION_FAILED);
		}
	}
	
	private void OnMultiplayerScreenAppeared (MultiplayerScreen screen) {
		screen.onScreenAppeared -= OnMultiplayerScreenAppeared;
		multiplayerScreen.InitServices();
	}
	
	/// <summary>
	/// One-shot handler that removes itself, so later closes of the info screen do not run it
	/// again.
	/// </summary>
	private void OnAuthenticateInfoScreenClosed (UIScreen screen) {
		infoScreen.onClosed -= OnAuthenticateInfoScreenClosed;
		Show();
	}
	
	private void OnMoreGamesClicked (UIButton button) {
		AppStoreController.OpenMoreGames();
	}
	
	private void OnDominationButtonClicked (UIButton button) {
		corporationScreen.Show();
	}
	
	private void OnCustomGameClicked (UIButton button) {
		spaceScene.ZoomInPlanet(true);
		customGameScreen.Show();
	}

	/// <summary>
	/// Writes PlayerPrefs to disk when the app is paused, keeping the start-screen, rate and
	/// sign-in flags.
	/// </summary>
	private void OnApplicationPause(bool pause) {
        if (pause) {
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Same press-then-release Escape handling as the HUD, but here it opens the quit dialog.
	/// </summary>
	private void Update () {
		if (showed) {
	    	if(Input.GetKeyDown(KeyCode.Escape)) {
	        	isFocused = true;
	        }
	        if(isFocused && Input.GetKeyUp(KeyCode.Escape)) {
	        	isFocused = false;
	        	quitScreen.Show();
	        }
        }
	}
}
