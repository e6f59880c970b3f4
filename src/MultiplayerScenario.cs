/*
 * Builds and runs the two-faction scenario of a match on either peer. The host calls InitAsMaster,
 * which takes start points from the map and tracks control-point ownership to decide a winner. The
 * other peer calls InitWithStartLocations with control-point indices received from the host. Both
 * then call StartScenario, which gives the local faction its refinery and first unit. Results
 * adjust a points total stored in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerScenario : Scenario
{
    /// <summary>
    /// Points: a win gives +2 and a loss −1. An abort gives +1, or −1 if the player left.
    /// MAX_POINTS only scales playerRating.
    /// </summary>
    const int MAX_POINTS = 40;
    const int VICTORY_POINTS = 2;
    const int LOSE_POINTS = -1;
    const int MATCH_POINTS = 1;
    const string POINTS_KEY = "scenario.multiplayer.statistics.points";

    const int PLAYER_ID = 0;
    const int OPPONENT_ID = 1;

    const int DEFAULT_CHASSIS = 0;
    const int DEFAULT_WEAPON = 0;

    const int REFINERY_INDEX = 0;

    public SyncElementsManager syncElementsManager;

    MultiplayerMatch match;

    ControlPoint[] coutrolPoints;
    /// <summary>
    /// Used only on the host: the control points each faction currently owns.
    /// </summary>
    Dictionary<Faction, List<ControlPoint>> factionsPoints = new Dictionary<Faction, List<ControlPoint>>();

    Faction playerFaction;
    Faction opponentFaction;

    ControlPoint playerStartPoint;
    ControlPoint opponentStartPoint;

    Map map;

    bool isPlayerLeft = false;

    public static int points
    {
        // Stored in PlayerPrefs with a default of 0; UpdatedPoints keeps it from going below 0.
        get { return PlayerPrefs.GetInt(POINTS_KEY, 0); }
        set { PlayerPrefs.SetInt(POINTS_KEY, value); }
    }

    public static float playerRating
    {
        // For example, 10 points gives 0.25. This is not capped at 1, because points can exceed
        // 40.
        get { return (float)points / MAX_POINTS; }
    }

    public override bool pauseable => false;

    public void InitAsMaster(MultiplayerMatch match)
    {
        this.match = match;

        factions = new List<Faction>();

        map = Map.Find();
        if (map != null)
        {
            playerFaction = InitPlayerFaction();
            opponentFaction = InitOpponentFaction();

            // The host adds its own faction first. The non-host adds the opponent first, so index
            // 0 is the host's faction on both peers.
            factions.Add(playerFaction);
            factions.Add(opponentFaction);

            playerStartPoint = map.GetStartPoint(PLAYER_ID);
            opponentStartPoint = map.GetStartPoint(OPPONENT_ID);

            playerFaction.Init(playerStartPoint);
            opponentFaction.Init(opponentStartPoint);

            playerFaction.AddEnemy(opponentFaction);
            opponentFaction.AddEnemy(playerFaction);

            playerController.Init(this, playerStartPoint, playerFaction);

            // Only the host watches ownership changes and syncs the control points.
            InitCoutrolPoints(map, true);

            syncElementsManager.Init(match);
            syncElementsManager.SyncFactions(playerFaction, opponentFaction);
            syncElementsManager.SyncMineralPoints(map.mineralsPoint);
            syncElementsManager.SyncControlPoints(coutrolPoints);
        }
    }

    public void InitWithStartLocations(MultiplayerMatch match, int playerStartLocationIndex, int opponentStartLocationIndex)
    {
        this.match = match;

        factions = new List<Faction>();

        map = Map.Find();
        if (map != null)
        {
            playerFaction = InitPlayerFaction();
            opponentFaction = InitOpponentFaction();

            factions.Add(opponentFaction);
            factions.Add(playerFaction);

            // These are control-point indices from the host, already checked against the map by
            // the match.
            playerStartPoint = map.GetControlPoint(playerStartLocationIndex);
            opponentStartPoint = map.GetControlPoint(opponentStartLocationIndex);

            playerFaction.Init(playerStartPoint);
            opponentFaction.Init(opponentStartPoint);

            playerFaction.AddEnemy(opponentFaction);
            opponentFaction.AddEnemy(playerFaction);

            playerController.Init(this, playerStartPoint, playerFaction);

            InitCoutrolPoints(map, false);

            syncElementsManager.Init(match);
            syncElementsManager.SyncFactions(playerFaction, opponentFaction);
            syncElementsManager.SyncMineralPoints(map.mineralsPoint);
        }
    }

    public override void StartScenario()
    {
        // Only the local player's faction gets the start conditions.
        InitStartConditions(playerFaction, playerStartPoint);

        base.StartScenario();
    }

    public int GetPlayerStartLocation()
    {
        return map.GetStartPointIndexById(PLAYER_ID);
    }

    public int GetOpponentStartLocation()
    {
        return map.GetStartPointIndexById(OPPONENT_ID);
    }

    void InitStartConditions(Faction faction, ControlPoint controlPoint)
    {
        Platform refinery = controlPoint.GetOptimalResourcesPlatform();
        if (refinery != null)
            faction.constructor.ConstructStructure(refinery, REFINERY_INDEX, true);

        Transform unitPlacement = controlPoint.rallyPoint;
        if (unitPlacement != null)
        {
            // The unit is placed one unit beyond the rally point, moving away from the control
            // point. For example, a point at (0,0,0) with a rally at (3,0,4) gives (3.6,0,4.8).
            Vector3 position = unitPlacement.position + (unitPlacement.position - controlPoint.position).normalized;
            faction.constructor.ConstructUnit(position, unitPlacement.rotation, DEFAULT_CHASSIS, DEFAULT_WEAPON);
        }
    }

    void InitCoutrolPoints(Map map, bool isMaster)
    {
        coutrolPoints = map.controlPoints;

        for (int i = 0; i < coutrolPoints.Length; i++)
        {
            ControlPoint controlPoint = coutrolPoints[i];

            if (isMaster)
            {
                controlPoint.onFactionSet += OnControlPointFactionSet;

                // Points that are owned from the start seed their faction's list.
                if (controlPoint.faction != null)
                {
                    List<ControlPoint> factionPoints = new List<ControlPoint>();
                    factionPoints.Add(controlPoint);
                    factionsPoints.Add(controlPoint.faction, factionPoints);
                }
            }

            controlPoint.Init(this, isMaster);
        }
    }

    /// <summary>
    /// Host only. The point is added to its new owner's list and removed from each enemy's. When
    /// every enemy owns no point, the winner's index is sent and the scenario completes. With two
    /// factions, the opponent losing its last point gives a count of 1, which equals enemies.Count.
    /// </summary>
    void OnControlPointFactionSet(ControlPoint coutrolPoint, Faction faction)
    {
        if (!completed)
        {
            factionsPoints[faction].Add(coutrolPoint);

            int destroyedEnemysCount = 0;
            for (int i = 0; i < faction.enemies.Count; i++)
            {
                Faction enemy = faction.enemies[i];

                if (factionsPoints[enemy].Contains(coutrolPoint))
                    factionsPoints[enemy].Remove(coutrolPoint);

                if (factionsPoints[enemy].Count == 0)
                    destroyedEnemysCount += 1;
            }

            if (destroyedEnemysCount == faction.enemies.Count)
            {
                match.Finish(GetFactionIndex(faction));
                Complete(faction);
            }
        }
    }

    Faction InitPlayerFaction()
    {
        Faction faction = factionPrefabs[Player.faction].Instantiate();
        faction.ally = true;
        faction.player = true;

        return faction;
    }

    Faction InitOpponentFaction()
    {
        // Adding 1 to Length−1 modulo Length always gives a different prefab from the player's
        // when there are at least two. For example, with 4 prefabs, player 2 and a roll of 3, the
        // result is 5 % 4 = 1.
        int id = (Player.faction + Random.Range(1, factionPrefabs.Length)) % factionPrefabs.Length;
        return factionPrefabs[id].Instantiate();
    }

    public void Finish(int winnerId)
    {
        // The winner index comes from the network and is checked against the faction list.
        if (factions == null || winnerId < 0 || winnerId >= factions.Count)
            return;

        Complete(GetFactionByIndex(winnerId));
    }

    #region Overrides

    /// <summary>
    /// Whatever faction is passed, the opponent is declared the winner, and the peer is told before
    /// the scenario completes locally.
    /// </summary>
    public override void Surrender(Faction faction)
    {
        match.Finish(GetFactionIndex(opponentFaction));
        Complete(opponentFaction);
    }

    public override void Complete(Faction winner)
    {
        UpdatedPoints(winner == playerFaction ? VICTORY_POINTS : LOSE_POINTS);
        base.Complete(winner);
    }

    public override void Abort(string message)
    {
        UpdatedPoints(isPlayerLeft ? LOSE_POINTS : MATCH_POINTS);
        base.Abort(message);
    }

    public override void Quit()
    {
        // The match is closed first, so its network events are unhooked before the menu loads.
        match.Close();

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

        base.Quit();
    }
    #endregion

    void UpdatedPoints(int value)
    {
        // Clamped at zero; for example, 0 points plus a loss stays at 0.
        points = Mathf.Max(0, points + value);
    }

    void OnApplicationPause(bool pause)
    {
        // Going to the background before the match ends counts as leaving, so a later abort costs
        // a point instead of giving one.
        if (!completed && pause)
            isPlayerLeft = true;
    }
}
