/*
 * Multiplayer lobby that finds or creates the platform services and network adapter, shows the
 * player's rating and pending invites, and drives matchmaking behind a waiting screen. State
 * tracks one search. It becomes Searching after find or invite, and Waiting once a match is found
 * or an invite is being joined. It becomes CancellingForInvite when an invite arrives mid-search;
 * the search is then cancelled and the invite accepted from the cancel or fail callback. A
 * successful match creates a MultiplayerMatch bound to the adapter, while a cancel or failure
 * returns to None and shows this screen again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerScreen : UIScreen {
	private const string AUTO_AUTHENTICATION_KEY = "multiplayer.autoAuthentication";
	public enum State {
		None,
		Searching,
		Waiting,
		CancellingForInvite
	}
	
	/// <summary>
	/// Both prefab properties return the Android variants; the iOS fields are not read in this
	/// class.
	/// </summary>
	private MultiplayerServicesAdapter multiplayerServicesPrefab {
		get {
			return androidMultiplayerServices;
		}
	}
	
	private NetworkAdapter networkAdapterPrefab {
		get {
			return androidNetworkAdapter;
		}
	}
	
	/// <summary>
	/// Persisted in PlayerPrefs: any positive stored int reads as true, and a missing key reads as
	/// false.
	/// </summary>
	public bool autoAuthentication {
		get {
			return PlayerPrefs.GetInt(AUTO_AUTHENTICATION_KEY, 0) > 0;
		}
		set {
			PlayerPrefs.SetInt(AUTO_AUTHENTICATION_KEY, value ? 1 : 0);
		}
	}
	
	public MainMenuScreen mainMenuScreen;
	public MultiplayerServicesAdapter androidMultiplayerServices;
	public MultiplayerServicesAdapter iosMultiplayerServices;
	public NetworkAdapter androidNetworkAdapter;
	public NetworkAdapter iosNetworkAdapter;
	public MultiplayerMatch multiplayerMatchPrefab;
	public WaitingScreen waitingScreen;
	public UIButton closeButton;
	public UIButton findMatchButton;
	public UIButton invitePlayerButton;
	public UIButton invitesButton;
	public List<UITabButton> factionsTabs;
	public UIRankView rankView;
	public UIRatingBar ratingBar;
	public AnimationCurve ratingCurve;
	public CustomGameData data;
	public Material mainMaterial;
	public event Action<MultiplayerScreen, bool> onAuthenticate;
	public event Action<MultiplayerScreen> onScreenAppeared;
	private State state;
	private const string SEARCHING_FOR_OPPONENT = "Searching for opponent";
	private const string WIATING_FOR_OPPONENT = "Waiting for opponent";
	private const string CONNECTION_TO_THE_MATCH = "Connecting to the match";
	private const string PREPARING_FOR_THE_MATCH = "Preparing for the match";
	private const string OPPONENT_FOUND = "Opponent found";
	private const string CANCELLING = "Cancelling";
	private NetworkAdapter networkAdapter;
	private MultiplayerMatch multiplayerMatch;
	private int selectedFaction;
	private MultiplayerServicesAdapter multiplayerServices;
	private string inviteId;
	private const int NONE = 0;
	private SoundManager soundManager;
	private const string INVITES_FORMAT = "Invites ({0})";
	
	/// <summary>
	/// An adapter already in the scene is reused, and the prefab is only instantiated when none is
	/// found. networkAdapter is assigned here, before Start, so isAuthenticated can be read from
	/// Start and by the main menu's button handler.
	/// </summary>
	private void Awake () {
		multiplayerServices = FindObjectOfType<MultiplayerServicesAdapter>();
		if(multiplayerServices == null) {
			multiplayerServices = multiplayerServicesPrefab.Instantiate();
		}
		multiplayerServices.onInviteReceived += OnInviteReceived;
		multiplayerServices.onInvitesListUpdated += OnInvitesListUpdated;
		networkAdapter = FindObjectOfType<NetworkAdapter>();
		if(networkAdapter == null) {
			networkAdapter = networkAdapterPrefab.Instantiate();
		}
		networkAdapter.onAuthenticate += OnAuthenticate;
		networkAdapter.onMatchmakingComplete += OnMatchmakingComplete;
		networkAdapter.onMatchmakingCanceled += OnMatchmakingCanceled;
	}
	
	public bool isAuthenticated {
		get {
			return networkAdapter.isAuthenticated;
		}
	}
	
	private void Start () {
		// onScreenAppeared fires when the appear animation finishes; MainMenuScreen uses it to
		// call InitServices after a manual sign-in.
		appearAnimation.onFinished += (a) => {
			if(onScreenAppeared != null) {
				onScreenAppeared(this);
			}
		};
		closeButton.onClicked += (a) => {
			Close();
		};
		for(int i = 0; i < factionsTabs.Count; i++) {
			factionsTabs[i].onClicked += OnFactionTabClicked;
		}
		findMatchButton.onClicked += OnFindMatchButtonClicked;
		invitePlayerButton.onClicked += OnInvitePlayerButtonClicked;
		invitesButton.onClicked += OnInvitesButtonClicked;
		// The first invite count fills both this screen's button label and the main-menu
		// multiplayer button; OnInvitesListUpdated refreshes both later.
		int invitesCount = multiplayerServices.GetInvitesCount();
		invitesButton.blink = invitesCount > 0;
		invitesButton.view.SetParams(string.Format(INVITES_FORMAT, invitesCount));
		mainMenuScreen.multiplayerButton.view.SetParams(invitesCount);
		// ratingCurve maps the stored rating to the value both widgets take; UIRankView turns it
		// into one of five icons, e.g. 0.5 gives index 2.
		float rating = ratingCurve.Evaluate(MultiplayerScenario.playerRating);
		ratingBar.SetRating(rating);
		rankView.SetIcon(rating);
		waitingScreen.onCancelClicked += OnWaitingMatchCanceled;
		// Already signed in starts the invite services; otherwise a silent sign-in is tried only
		// if an earlier manual sign-in succeeded.
		if(isAuthenticated) {
			InitServices();
		} else if(autoAuthentication) {
			Authenticate();	
		}
	}
	
	/// <summary>
	/// The OnAuthenticate handler added in Awake forwards the result in every case. With auto,
	/// OnAutoAuthenticate is also added as a one-shot handler that starts the services on success.
	/// </summary>
	public void Authenticate (bool auto = true) {
		if(auto) {
			networkAdapter.onAuthenticate += OnAutoAuthenticate;
		}
		networkAdapter.Authenticate();
	}
	
	public void InitServices () {
		multiplayerServices.SetInviteProcessing(true);
		multiplayerServices.RequestInvites();
	}
	
	private void OnAutoAuthenticate (NetworkAdapter networkAdapter, bool success) {
		networkAdapter.onAuthenticate -= OnAutoAuthenticate;
		if(success) {
			InitServices();
		}
	}
	
	private void OnAuthenticate (NetworkAdapter networkAdapter, bool success) {
		if(onAuthenticate != null) {
			onAuthenticate(this, success);
		}
	}
	
	/// <summary>
	/// Auto-accept invites join at once through AcceptInvite; other invites only play a sound and
	/// wait in the invites list.
	/// </summary>
	private void OnInviteReceived (MultiplayerServicesAdapter servicesAdapter, MultiplayerServicesAdapter.Invite invite) {
		if(invite.autoAccept) {
			AcceptInvite(invite.id);
		} else {
			PlaySound(SoundManager.Sound.Invite);
		}
	}
	
	private void OnInvitesListUpdated (MultiplayerServicesAdapter servicesAdapter, List<MultiplayerServicesAdapter.Invite> list) {
		int invitesCount = list.Count;
		invitesButton.blink = invitesCount > 0;
		invitesButton.view.SetParams(string.Format(INVITES_FORMAT, invitesCount));	
		mainMenuScreen.multiplayerButton.view.SetParams(invitesCount);
	}
	
	/// <summary>
	/// SoundManager is looked up on first use and kept for later calls.
	/// </summary>
	private void PlaySound (SoundManager.Sound sound) {
		if(soundManager == null) {
			soundManager = SoundManager.Find();
		}
		soundManager.PlaySound(sound);
	}

	/// <summary>
	/// On success, state becomes Waiting so later invites are ignored, the scenario and faction are
	/// set for loading, and a match object takes over the adapter. On failure, a pending invite is
	/// accepted if the search was cancelled for it; otherwise the screen resets.
	/// </summary>
	private void OnMatchmakingComplete (NetworkAdapter networkAdapter, bool success) {
		if(success) {
			state = State.Waiting;
			PlaySound(SoundManager.Sound.MatchFound);
			waitingScreen.SetMessage(PREPARING_FOR_THE_MATCH);
			waitingScreen.SetCancelable(false, true);
			ScenarioLoader.id = ScenarioLoader.MULTIPLAYER_GAME;
			Player.faction = selectedFaction;
			multiplayerMatch = multiplayerMatchPrefab.Instantiate();
			multiplayerMatch.onMatchCancelled += OnMatchCancelled;
			multiplayerMatch.Init(networkAdapter);
		} else {
			if(state == State.CancellingForInvite) {
				AcceptInvite(inviteId);
			} else {
				state = State.None;
				// Restores the device sleep setting that was blocked when the search started.
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
				Show();
			}
		}
	}
	
	/// <summary>
	/// Removes its handler and closes the match before resetting, so the cancelled match cannot
	/// call back again.
	/// </summary>
	private void OnMatchCancelled (MultiplayerMatch match) {
		match.onMatchCancelled -= OnMatchCancelled;
		match.Close();
		state = State.None;
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		Show();
	}
	
	/// <summary>
	/// Ends both a user cancel and a cancel started by AcceptInvite; state tells them apart.
	/// </summary>
	private void OnMatchmakingCanceled (NetworkAdapter networkAdapter) {
		if(state == State.CancellingForInvite) {
			AcceptInvite(inviteId);
		} else {
			state = State.None;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			Show();
		}
	}

	private void OnFactionTabClicked (UITabButton button) {
		SelectFaction(factionsTabs.IndexOf(button));
	}
	
	/// <summary>
	/// Tabs are matched by list position, so tab i must correspond to data.factions[i]. The local
	/// copy is what OnMatchmakingComplete writes back to Player.faction.
	/// </summary>
	private void SelectFaction (int value) {
		Player.faction = value;
		selectedFaction = value;
		for(int i = 0; i < factionsTabs.Count; i++) {
			factionsTabs[i].selected = i == selectedFaction;
		}
		Color color = data.factions[selectedFaction].color;
		rankView.SetColor(color);
		mainMaterial.color = color;
	}
	
	private void OnFindMatchButtonClicked (UIButton button) {
		state = State.Searching;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		waitingScreen.ShowWithCallback(networkAdapter.FindMatch, SEARCHING_FOR_OPPONENT, true, true);
	}
	
	/// <summary>
	/// Waiting returns at once because a match is already being joined. Searching first cancels the
	/// search. The cancel or fail callback then calls back in with CancellingForInvite, which falls
	/// to the last branch and joins using the stored inviteId.
	/// </summary>
	public void AcceptInvite (string id) {
		inviteId = id;
		if(state == State.Waiting) {
			return;
		} else if(state == State.Searching) {
			state = State.CancellingForInvite;
			CancelSearch();
		} else {
			state = State.Waiting;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			mainMenuScreen.spaceScene.ZoomInPlanet(true);
			waitingScreen.ShowWithCallback(AcceptInvitation, CONNECTION_TO_THE_MATCH, false, true);
		}
	}
	
	/// <summary>
	/// Callback run by the waiting screen; it reads the inviteId stored by AcceptInvite.
	/// </summary>
	private void AcceptInvitation () {
		networkAdapter.AcceptInvitation(inviteId);	
	}
	
	private void CancelSearch () {
		waitingScreen.SetMessage(CANCELLING);
		waitingScreen.SetCancelable(false, true);
		networkAdapter.CancelSearch();
	}
	
	/// <summary>
	/// Sets Searching like find match, so an invite arriving meanwhile goes through the cancel
	/// path.
	/// </summary>
	private void OnInvitePlayerButtonClicked (UIButton button) {
		state = State.Searching;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		waitingScreen.ShowWithCallback(networkAdapter.InvitePlayer, WIATING_FOR_OPPONENT, true, true);
	}
	
	/// <summary>
	/// Leaves state unchanged, unlike the two search buttons.
	/// </summary>
	private void OnInvitesButtonClicked (UIButton button) {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		waitingScreen.ShowWithCallback(networkAdapter.AcceptFromInbox, CONNECTION_TO_THE_MATCH, false, true);
	}
	
	private void OnWaitingMatchCanceled (WaitingScreen screen) {
		CancelSearch();
	}

	/// <summary>
	/// Unhooks the three adapter handlers added in Awake and the match handler, and turns invite
	/// processing off, so the adapters stop calling into this destroyed screen.
	/// </summary>
	private void OnDestroy () {
		if(networkAdapter != null) {
			networkAdapter.onAuthenticate -= OnAuthenticate;
			networkAdapter.onMatchmakingComplete -= OnMatchmakingComplete;
			networkAdapter.onMatchmakingCanceled -= OnMatchmakingCanceled;
		}
		if(multiplayerServices != null) {
			multiplayerServices.SetInviteProcessing(false);
			multiplayerServices.onInviteReceived -= OnInviteReceived;
			multiplayerServices.onInvitesListUpdated -= OnInvitesListUpdated;
		}
		if(multiplayerMatch != null) {
			multiplayerMatch.onMatchCancelled -= OnMatchCancelled;
		}
	}

	/// <summary>
	/// Reselects the stored faction each time the screen appears, refreshing the tabs and colours.
	/// </summary>
	public override void ViewDidAppear () {
		SelectFaction(Player.faction);
	}
}
