/*
 * Adapts the game's NetworkAdapter calls to a shared GameCenterMultiplayer object, forwarding
 * commands to it and turning its events into base-class callbacks. It persists across scene loads
 * and reuses any existing GameCenterMultiplayer, creating one from the prefab only when none is
 * found. Hosting depends on order: the opponent id arrives with the connect event, InitHost
 * records the local id and asks for a host, and the host callback then stores the host id that
 * isHost compares against.
 */
using UnityEngine;

public class GameCenterAdapter : NetworkAdapter
{
	/// <summary>
	/// Minimum and maximum are equal, so every match request asks for exactly this count.
	/// </summary>
	private const int MIN_OPPONENTS = 2;
	private const int MAX_OPPONENTS = 2;
	private const int PLAYER_GROUP = 0;

	public GameCenterMultiplayer gameCenterMultiplayerPrefab;
	public int version;

	private GameCenterMultiplayer gameCenterMultiplayer;
	private string playerId;
	private string opponentId;
	private string hostId;

	public override bool isAuthenticated
	{
		get { return gameCenterMultiplayer.IsAuthenticated(); }
	}

	public override bool isHost
	{
		// Meaningful only after GameCenterOnBestHostChosen has stored hostId.
		get { return playerId == hostId; }
	}	

	private void Awake()
	{
		DontDestroyOnLoad(this);

		gameCenterMultiplayer = FindObjectOfType<GameCenterMultiplayer>();
		if (gameCenterMultiplayer == null)
		{
			gameCenterMultiplayer = Instantiate(gameCenterMultiplayerPrefab);
			gameCenterMultiplayer.name = gameCenterMultiplayerPrefab.name;
		}

		gameCenterMultiplayer.onAuthenticate += OnGameCenterAuthenticate;
		gameCenterMultiplayer.onMatchmakerCancelled += OnGameCenterMatchmakerCancelled;
		gameCenterMultiplayer.onMatchmakerFailed += OnGameCenterMatchmakerFailed;
		gameCenterMultiplayer.onOpponentConnect += OnGameCenterOpponentConnect;
		gameCenterMultiplayer.onOpponentDisconnect += OnGameCenterOpponentDisconnect;
		gameCenterMultiplayer.onBestHostChosen += GameCenterOnBestHostChosen;
		gameCenterMultiplayer.onPlayerDisconnect += OnGameCenterPlayerDisconnect;
		gameCenterMultiplayer.onDataReceived += OnGameCenterDataReceived;
	}

	private void GameCenterOnBestHostChosen(GameCenterMultiplayer gameCenter, string id)
	{
		if (id != null)
		{
			hostId = id;
		}
		else
		{
			// Without a host from the service, both peers pick by comparing the ids themselves, so
			// each reaches the same choice.
			hostId = string.CompareOrdinal(playerId, opponentId) > 0 ? playerId : opponentId;
		}

		// Reported as success in both branches.
		OnHostInitiated(true);
	}

	private void OnGameCenterMatchmakerFailed(GameCenterMultiplayer gameCenter)
	{
		OnMatchmakingComplete(false);
	}

	private void OnGameCenterMatchmakerCancelled(GameCenterMultiplayer gameCenter)
	{
		OnMatchmakingCanceled();
	}

	private void OnGameCenterPlayerDisconnect(GameCenterMultiplayer gameCenter)
	{
		OnDisconnected();
	}

	private void OnGameCenterDataReceived(GameCenterMultiplayer gameCenter, byte[] data)
	{
		ReceivedMessage(data);
	}

	private void OnGameCenterOpponentConnect(GameCenterMultiplayer gameCenter, string id)
	{
		opponentId = id;
		// The opponent id stored here is what the fallback host choice compares against.
		OnMatchmakingComplete(true);
	}

	private void OnGameCenterOpponentDisconnect(GameCenterMultiplayer gameCenter, string id)
	{
		OnOpponentDisconnected();
	}

	private void OnGameCenterMatchmakingFailed(GameCenterMultiplayer gameCenter)
	{
		OnMatchmakingComplete(false);
	}

	private void OnGameCenterAuthenticate(GameCenterMultiplayer gameCenter, bool success)
	{
		OnAuthenticate(success);
	}

	public override void Authenticate()
	{
		gameCenterMultiplayer.Authenticate();
	}

	public override void FindMatch()
	{
		gameCenterMultiplayer.FindMatch(MIN_OPPONENTS, MAX_OPPONENTS, PLAYER_GROUP, version);
	}

	public override void InvitePlayer()
	{
		gameCenterMultiplayer.ShowMatchmatchmaker(MIN_OPPONENTS, MAX_OPPONENTS, PLAYER_GROUP, version);
	}

	public override void InitHost()
	{
		playerId = gameCenterMultiplayer.GetPlayerId();

		gameCenterMultiplayer.ChooseBestHostingPlayer();
	}

	public override void AcceptInvitation(string id)
	{
		// The id argument is not used; the most recent invite held by the service is accepted.
		gameCenterMultiplayer.AcceptLastInvite();
	}

	public override void CancelSearch()
	{
		gameCenterMultiplayer.CancelSearch();
	}

	public override void SendMessage(byte[] message, bool reliable)
	{
		gameCenterMultiplayer.SendData(message, reliable);
	}

	public override void Disconnect()
	{
		gameCenterMultiplayer.Disconnect();
	}

	/// <summary>
	/// Close and Disconnect end the session with the same call.
	/// </summary>
	public override void Close()
	{
		gameCenterMultiplayer.Disconnect();
	}
}
