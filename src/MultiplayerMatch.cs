/*
 * Runs a two-peer match over a NetworkAdapter as a state machine that moves from Initiating
 * through Loading and Waiting to Playing, and ends in Finished or Disconnected. The host picks a
 * map index, sends it, and both peers load that scene. The non-host reports ready once its
 * scenario has loaded. When both sides are ready, the host initializes its scenario and sends the
 * start locations. The non-host then starts its scenario and replies with a start message, which
 * starts the host's scenario. While playing, each side sends heartbeat messages and pauses behind
 * a waiting screen when none arrive for too long.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class MultiplayerMatch : MonoBehaviour
{
    /// <summary>
    /// Message handlers check this state, so a message that arrives in an unexpected state is
    /// silently dropped.
    /// </summary>
    public enum State
    {
        None,
        Initiating,
        Loading,
        Waiting,
        Playing,
        Finished,
        Disconnected
    }

    [System.Serializable]
    public class Map
    {
        public string name;
        public int players;
    }

    const string WAITING_FOR_OPPONENT = "Waiting for opponent";
    const string OPPONENT_HAS_BEEN_DISCONNECTED = "Opponent has been disconnected.";
    const string PLAYER_HAS_BEEN_DISCONNECTED = "Player has been disconnected.";
    const string OPPONENT_LEFT_THE_GAME = "Opponent left the game";

    /// <summary>
    /// The first byte of every packet is one of these type codes, and OnMessageReceived dispatches
    /// on it, so both peers must use the same values and each value must be distinct.
    /// </summary>
    const byte INIT_MAP_MESSAGE = 1;
    const byte OPPONENT_READY_MESSAGE = 2;
    const byte INIT_SCENARIO_MESSAGE = 3;
    const byte START_SCENARIO_MESSAGE = 4;
    const byte FINISH_SCENARIO_MESSAGE = 5;
    const byte LEAVE_MATCH_MESSAGE = 6;
    const byte SYNC_STAGE_MESSAGE = 7;

    const int DEMO_MAP_INDEX = 0;

    /// <summary>
    /// Public so other code can write it as the header of its own packets; received ones are handed
    /// to onSyncMessageReceived with the reader already past the type byte.
    /// </summary>
    public const byte SYNC_MESSAGE = 8;

    /// <summary>
    /// Seconds. The host waits START_MATCH_DELAY after hosting before choosing the map; the waiting
    /// screen becomes cancelable after WAITING_OPPONENT_DELAY seconds of unscaled time.
    /// </summary>
    const float START_MATCH_DELAY = 1f;
    const float WAITING_OPPONENT_DELAY = 15f;

    /// <summary>
    /// A heartbeat goes out every 0.5 s, so about six are sent in each 3 s window; the scenario
    /// pauses only after 3 s without receiving one.
    /// </summary>
    const float SYNC_STAGE_COOLDOWN = 0.5f;
    const float MAX_SYNC_STAGE_DELAY = 3f;

    public List<Map> maps;
    public bool demoMap = false;

    public event System.Action<MultiplayerMatch> onMatchCancelled;
    public event System.Action<MultiplayerMatch> onMatchClosed;
    public event System.Action<MultiplayerMatch, NetworkReader> onSyncMessageReceived;

    State state = State.None;

    bool isMaster = false;

    /// <summary>
    /// The host initializes the scenario only when both flags are set, and whichever of the two
    /// events happens second triggers it.
    /// </summary>
    bool playerReady = false;
    bool opponentReady = false;

    NetworkAdapter networkAdapter;

    MultiplayerScenario multiplayerScenario;

    WaitingScreen waitingScreen;
    float waitingTimer;

    /// <summary>
    /// waitingForSyncStageMessage is true while paused for a missing heartbeat; syncStageTimer
    /// counts down to the next send; syncStageTime counts up from the last heartbeat received.
    /// </summary>
    bool waitingForSyncStageMessage = false;
    float syncStageTimer;
    float syncStageTime;

    public int mapIndex { get; private set; }
    /// <summary>
    /// Indexes maps directly, so it throws if maps is empty or mapIndex is out of range; mapIndex
    /// is 0 until it is set.
    /// </summary>
    public string mapName { get { return maps[mapIndex].name; } }
    bool finished { get { return state == State.Finished || state == State.Disconnected; } }

    void Awake()
    {
        // Keeps the match alive across the scene loads it triggers, so OnLevelWasLoaded and the
        // adapter callbacks keep arriving.
        DontDestroyOnLoad(this);
    }

    public MultiplayerMatch Instantiate()
    {
        // Unity appends "(Clone)" to instantiated names, so the prefab's name is copied back.
        MultiplayerMatch matchInstnce = Object.Instantiate<MultiplayerMatch>(this);
        matchInstnce.name = name;
        return matchInstnce;
    }

    /// <summary>
    /// Must be called before anything else. The result of InitHost arrives later through
    /// OnHostInitiated.
    /// </summary>
    public void Init(NetworkAdapter adapter)
    {
        networkAdapter = adapter;
        networkAdapter.onMessageReceived += OnMessageReceived;
        networkAdapter.onOpponentDisconnected += OnOpponentDisconnected;
        networkAdapter.onDisconnected += OnDisconnected;
        networkAdapter.onHostInitiated += OnHostInitiated;

        state = State.Initiating;

        networkAdapter.InitHost();
    }

    void OnHostInitiated(NetworkAdapter adapter, bool success)
    {
        // On failure nothing happens and the state stays Initiating. Only the host schedules
        // InitMap; a non-host waits for INIT_MAP_MESSAGE.
        if (success)
        {
            isMaster = adapter.isHost;

            if (isMaster)
                Invoke("InitMap", START_MATCH_DELAY);
        }
    }

    void InitMap()
    {
        // The integer Random.Range excludes its maximum, so with 3 maps it yields 0, 1 or 2. The
        // index is sent reliably before loading so that the peer loads the same scene.
        mapIndex = demoMap ? DEMO_MAP_INDEX : Random.Range(0, maps.Count);

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write(INIT_MAP_MESSAGE);
        networkWriter.Write(mapIndex);
        networkAdapter.SendMessage(networkWriter.AsArray(), true);

        LoadMap();
    }

    void LoadMap()
    {
        LoadingScreen loadingScreen = UIController.Find<LoadingScreen>();
        if (loadingScreen != null)
        {
            // The scene load waits for the loading screen's appear animation, but the state
            // becomes Loading right away.
            loadingScreen.appearAnimation.onFinished += delegate (UIAnimation a) { Game.LoadScene(mapName); };
            loadingScreen.Show();
        }
        else
        {
            Game.LoadScene(mapName);
        }

        state = State.Loading;
    }

    void OnLevelWasLoaded(int id)
    {
        // Ignores other scenes, such as the main menu. If the connection dropped during loading,
        // the peer shows the message and quits when it is closed instead of waiting.
        if (Game.GetSceneName() == mapName)
        {
            if (state == State.Disconnected)
            {
                InfoScreen infoScreen = UIController.Find<InfoScreen>();
                infoScreen.onClosed += OnDisconnectedMessageClosed;
                infoScreen.ShowWithMessage(OPPONENT_HAS_BEEN_DISCONNECTED);
            }
            else
            {
                state = State.Waiting;
                waitingScreen = UIController.Find<WaitingScreen>();
                waitingScreen.onCancelClicked += OnWaitingCanceled;
                waitingScreen.Show(WAITING_FOR_OPPONENT, false, true);
                waitingTimer = 0;

                ScenarioLoader scenarioLoader = ScenarioLoader.Find();
                // The match continues in OnScenarioLoaded once this scene's scenario is ready.
                scenarioLoader.onScenarioLoaded += OnScenarioLoaded;
            }
        }
    }

    void Update()
    {
        if (state == State.Waiting)
        {
            // Unscaled time keeps this counting while the game is paused through timeScale.
            // Counting stops at the limit, so the screen is made cancelable only once.
            if (waitingTimer < WAITING_OPPONENT_DELAY)
            {
                waitingTimer += Time.unscaledDeltaTime;

                if (waitingTimer >= WAITING_OPPONENT_DELAY && waitingScreen != null)
                    waitingScreen.SetCancelable(true, true);
            }
        }
        else if (state == State.Playing)
        {
            float deltaTime = Time.unscaledDeltaTime;

            // The decrement and the test are combined. At 60 fps with a 0.5 s cooldown, this sends
            // about once every 30 frames. Sending is unreliable, and a lost heartbeat is covered
            // by the next one.
            if ((syncStageTimer -= deltaTime) <= 0)
            {
                syncStageTimer = SYNC_STAGE_COOLDOWN;

                NetworkWriter networkWriter = new NetworkWriter();
                networkWriter.Write(SYNC_STAGE_MESSAGE);
                networkAdapter.SendMessage(networkWriter.AsArray(), false);
            }

            // While paused, the silence counter is not advanced; the cancel option appears after
            // 15 s of pause.
            if (waitingForSyncStageMessage)
            {
                if (waitingTimer < WAITING_OPPONENT_DELAY)
                {
                    waitingTimer += Time.unscaledDeltaTime;

                    if (waitingTimer >= WAITING_OPPONENT_DELAY && waitingScreen != null)
                        waitingScreen.SetCancelable(true, true);
                }
            }
            else if ((syncStageTime += deltaTime) > MAX_SYNC_STAGE_DELAY)
            {
                waitingForSyncStageMessage = true;

                multiplayerScenario.Pause(true);

                waitingScreen.Show(WAITING_FOR_OPPONENT, false, true);
                waitingTimer = 0;
            }
        }
    }

    void OnDisconnectedMessageClosed(UIScreen screen)
    {
        // Unsubscribes before quitting so that a later use of the same InfoScreen does not trigger
        // Quit again.
        screen.onClosed -= OnDisconnectedMessageClosed;
        Quit();
    }

    void OnScenarioLoaded(ScenarioLoader loader, Scenario scenario)
    {
        // The cast throws if the loaded scenario is not a MultiplayerScenario.
        multiplayerScenario = (MultiplayerScenario)scenario;

        playerReady = true;

        if (isMaster)
        {
            // If the ready message has not arrived yet, the OPPONENT_READY_MESSAGE handler starts
            // the game instead.
            if (opponentReady)
                InitScenarioGame();
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write(OPPONENT_READY_MESSAGE);
            networkAdapter.SendMessage(networkWriter.AsArray(), true);
        }
    }

    void OnWaitingCanceled(WaitingScreen screen)
    {
        // While connected, only a disconnect is requested here, and the adapter's disconnect
        // callback handles what follows.
        if (networkAdapter.isConnected)
            networkAdapter.Disconnect();
        else
            Quit();
    }

    /// <summary>
    /// Host only. The opponent's location is written before the player's, and the receiver reads
    /// them in that order as its own player and opponent, so each peer sees itself as the player.
    /// The host's scenario starts only when START_SCENARIO_MESSAGE comes back.
    /// </summary>
    void InitScenarioGame()
    {
        multiplayerScenario.InitAsMaster(this);

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write(INIT_SCENARIO_MESSAGE);
        networkWriter.Write(multiplayerScenario.GetOpponentStartLocation());
        networkWriter.Write(multiplayerScenario.GetPlayerStartLocation());
        networkAdapter.SendMessage(networkWriter.AsArray(), true);
    }

    /// <summary>
    /// Non-host only; runs after InitWithStartLocations, and the message it sends starts the host's
    /// scenario.
    /// </summary>
    void StartScenario()
    {
        multiplayerScenario.StartScenario();

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write(START_SCENARIO_MESSAGE);
        networkAdapter.SendMessage(networkWriter.AsArray(), true);

        state = State.Playing;
    }

    public Faction GetFactionByIndex(int index)
    {
        return multiplayerScenario.GetFactionByIndex(index);
    }

    public int GetFactionIndex(Faction faction)
    {
        return multiplayerScenario.GetFactionIndex(faction);
    }

    /// <summary>
    /// In Initiating, the match is reported as cancelled; in Waiting or Playing, a message is shown
    /// whose closing quits. In Loading, only the state changes, and OnLevelWasLoaded shows the
    /// message later.
    /// </summary>
    void OnDisconnected(NetworkAdapter adapter)
    {
        if (state == State.Initiating)
        {
            if (onMatchCancelled != null)
                onMatchCancelled(this);
        }
        else if (state == State.Waiting || state == State.Playing)
        {
            InfoScreen infoScreen = UIController.Find<InfoScreen>();
            infoScreen.onClosed += OnDisconnectedMessageClosed;
            infoScreen.ShowWithMessage(PLAYER_HAS_BEEN_DISCONNECTED);
        }

        state = State.Disconnected;
    }

    /// <summary>
    /// In Playing, the scenario is aborted; in Waiting, a message is shown. In every case the local
    /// side then disconnects as well.
    /// </summary>
    void OnOpponentDisconnected(NetworkAdapter adapter)
    {
        if (state == State.Initiating)
        {
            if (onMatchCancelled != null)
                onMatchCancelled(this);
        }
        else if (state == State.Playing)
        {
            if (multiplayerScenario != null)
                multiplayerScenario.Abort(OPPONENT_LEFT_THE_GAME);
        }
        else if (state == State.Waiting)
        {
            InfoScreen infoScreen = UIController.Find<InfoScreen>();
            infoScreen.onClosed += OnDisconnectedMessageClosed;
            infoScreen.ShowWithMessage(OPPONENT_HAS_BEEN_DISCONNECTED);
        }

        state = State.Disconnected;

        networkAdapter.Disconnect();
    }

    void OnMessageReceived(NetworkAdapter adapter, byte[] message)
    {
        // The reader is left just past the type byte for the branches that read further fields.
        NetworkReader networkReader = new NetworkReader(message);
        int messageType = networkReader.ReadByte();

        if (messageType == INIT_MAP_MESSAGE)
        {
            // A repeated map message is ignored once loading has begun, because the state is no
            // longer Initiating.
            if (state == State.Initiating)
            {
                int receivedMapIndex = networkReader.ReadInt32();
                // Rejects indices that would make mapName throw.
                if (receivedMapIndex < 0 || receivedMapIndex >= maps.Count)
                    return;

                mapIndex = receivedMapIndex;
                LoadMap();
            }
        }
        else if (messageType == OPPONENT_READY_MESSAGE)
        {
            // Recorded in any state so that OnScenarioLoaded can act on it if the local scenario
            // is still loading.
            opponentReady = true;

            if (state == State.Waiting && playerReady)
                InitScenarioGame();
        }
        else if (messageType == INIT_SCENARIO_MESSAGE)
        {
            if (state == State.Waiting)
            {
                // The order is player then opponent, matching the host's write order in which the
                // opponent's location comes first.
                int playerStartLocationIndex = networkReader.ReadInt32();
                int opponentStartLocationIndex = networkReader.ReadInt32();

                // Both indices must fit the loaded map's control points; otherwise the message is
                // dropped and both sides keep waiting.
                if (!IsControlPointIndex(playerStartLocationIndex) || !IsControlPointIndex(opponentStartLocationIndex))
                    return;

                multiplayerScenario.InitWithStartLocations(this, playerStartLocationIndex, opponentStartLocationIndex);

                StartScenario();
            }
        }
        else if (messageType == START_SCENARIO_MESSAGE)
        {
            if (state == State.Waiting)
            {
                multiplayerScenario.StartScenario();

                state = State.Playing;
            }
        }
        else if (messageType == FINISH_SCENARIO_MESSAGE)
        {
            // Only a playing match accepts the result; a side that has already called Finish is in
            // Finished and ignores the echo.
            if (state == State.Playing)
            {
                state = State.Finished;

                int winnerId = networkReader.ReadInt32();
                multiplayerScenario.Finish(winnerId);
            }
        }
        else if (messageType == SYNC_MESSAGE)
        {
            if (onSyncMessageReceived != null)
                onSyncMessageReceived(this, networkReader);
        }
        else if (messageType == SYNC_STAGE_MESSAGE)
        {
            // Any heartbeat resets the silence counter and, if the game is paused for a missing
            // heartbeat, resumes it.
            if (waitingForSyncStageMessage)
            {
                waitingForSyncStageMessage = false;

                multiplayerScenario.Pause(false);
                waitingScreen.Close();
            }

            syncStageTime = 0;
        }
    }

    bool IsControlPointIndex(int index)
    {
        // global:: is needed because the nested Map class hides the top-level one.
        global::Map map = global::Map.Find();
        return map != null && map.controlPoints != null && index >= 0 && index < map.controlPoints.Length;
    }

    public void SendSyncMessage(NetworkWriter networkWriter, bool reliable)
    {
        // Sync traffic stops once the connection is gone.
        if (state != State.Disconnected)
            networkAdapter.SendMessage(networkWriter.AsArray(), reliable);
    }

    /// <summary>
    /// Called by the scenario when this side decides the winner. The state is set first so that an
    /// incoming finish message is ignored.
    /// </summary>
    public void Finish(int winnerId)
    {
        state = State.Finished;

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write(FINISH_SCENARIO_MESSAGE);
        networkWriter.Write(winnerId);
        networkAdapter.SendMessage(networkWriter.AsArray(), true);
    }

    void Quit()
    {
        LoadingScreen loadingScreen = UIController.Find<LoadingScreen>();
        if (loadingScreen != null)
        {
            loadingScreen.appearAnimation.onFinished += delegate (UIAnimation a) { Game.LoadMainMenu(); };
            loadingScreen.Show();
        }
        else
        {
            Game.LoadMainMenu();
        }

        // Close runs at once, without waiting for the deferred menu load.
        Close();
    }

    public void Close()
    {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        // Unsubscribes from the adapter before closing it so that no callbacks reach this object
        // while it is being destroyed.
        networkAdapter.onMessageReceived -= OnMessageReceived;
        networkAdapter.onOpponentDisconnected -= OnOpponentDisconnected;
        networkAdapter.onDisconnected -= OnDisconnected;
        networkAdapter.onHostInitiated -= OnHostInitiated;

        networkAdapter.Close();

        if (onMatchClosed != null)
            onMatchClosed(this);

        Destroy(gameObject);
    }
}
