/*
 * Sets up a skirmish match from the mode, difficulty and map index stored in PlayerPrefs, then
 * decides the winner by watching control points change hands. On Start the stored mode picks one
 * of four Init methods. Each draws faction prefabs from a shared pool of ids, gives every faction
 * the start point matching its index in factions, sets up enemies, attaches a player or AI
 * controller and grants a starting refinery and unit. After that every control point is hooked to
 * OnControlPointFactionSet, which keeps factionsPoints current and calls Complete once all of a
 * faction's enemies count as beaten.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CustomScenario : Scenario
{
    /// <summary>
    /// Mode is saved in PlayerPrefs as its int value, so PvE (0) is what mode returns when nothing
    /// was saved, and reordering the members changes what existing saved values mean.
    /// </summary>
    public enum Mode
    {
        PvE,
        PvEvE,
        PvEE,
        EvE,
        EvEvE,
        EvEE,
        None
    }

    private const string MODE_KEY = "scenario.custom.mode";
    private const string DIFFICULTY_KEY = "scenario.custom.difficulty";
    private const string MAP_KEY = "scenario.custom.map";
    private const int DEFAULT_CHASSIS = 0;
    private const int DEFAULT_WEAPON = 0;
    private const int REFINERY_INDEX = 0;

    public AIController[] botControllerPrefabs;

    private ControlPoint[] coutrolPoints;
    /// <summary>
    /// Maps each faction to the control points it owns; Start creates an entry for each faction
    /// that owns a point at that moment, and OnControlPointFactionSet then moves points between
    /// these lists.
    /// </summary>
    private Dictionary<Faction, List<ControlPoint>> factionsPoints = new Dictionary<Faction, List<ControlPoint>>();
    /// <summary>
    /// Pool of still unused indices into factionPrefabs; each instantiated faction removes its id,
    /// so no prefab is used twice in one match.
    /// </summary>
    private List<int> factionsIds;

    /// <summary>
    /// Static and backed by PlayerPrefs, so a value set from a menu before this scene loads is what
    /// Start reads; difficulty and mapIndex work the same way.
    /// </summary>
    public static Mode mode
    {
        get { return (Mode)PlayerPrefs.GetInt(MODE_KEY, 0); }
        set { PlayerPrefs.SetInt(MODE_KEY, (int)value); }
    }

    public static int difficulty
    {
        get { return PlayerPrefs.GetInt(DIFFICULTY_KEY, 0); }
        set { PlayerPrefs.SetInt(DIFFICULTY_KEY, value); }
    }

    public static int mapIndex
    {
        get { return PlayerPrefs.GetInt(MAP_KEY, 0); }
        set { PlayerPrefs.SetInt(MAP_KEY, value); }
    }

    private void Start()
    {
        Game.SetPause(false);

        factions = new List<Faction>();

        factionsIds = new List<int>();

        // Fills the pool with 0..n-1; with four prefabs it starts as [0,1,2,3] and shrinks by one
        // per instantiated faction.
        for (int i = 0; i < factionPrefabs.Length; i++)
        {
            factionsIds.Add(i);
        }

        Map map = Map.Find();

        // Without a Map in the scene nothing is set up and StartScenario is never called.
        if (map != null)
        {
            // The cases differ only in how many factions are made and how enemies and controllers
            // are assigned; Mode.None matches no case, so factions stays empty.
            switch (mode)
            {
                case Mode.PvE:
                    InitMeleeScenario(map);
                    break;
                case Mode.PvEvE:
                    InitMeleeScenario(map, 2);
                    break;
                case Mode.PvEE:
                    InitOppositionScenario(map, 2);
                    break;
                case Mode.EvE:
                    InitAIvsAI(map);
                    break;
                case Mode.EvEvE:
                    InitAIvsAI(map, 3);
                    break;
                case Mode.EvEE:
                    InitAIOppositionScenario(map);
                    break;
            }

            // Control points are handled after the switch, so the factions created there already
            // exist when the points are initialised and their starting owners are read.
            coutrolPoints = map.controlPoints;

            for (int i = 0; i < coutrolPoints.Length; i++)
            {
                ControlPoint controlPoint = coutrolPoints[i];

                // The handler is attached before Init, so a faction change raised from inside Init
                // also reaches OnControlPointFactionSet.
                controlPoint.onFactionSet += OnControlPointFactionSet;
                controlPoint.Init(this, true);

                if (controlPoint.faction != null)
                {
                    List<ControlPoint> points = new List<ControlPoint>();
                    points.Add(controlPoint);
                    // Dictionary.Add throws on a repeated key, so this expects each faction to own
                    // at most one point when the match starts.
                    factionsPoints.Add(controlPoint.faction, points);
                }
            }


            StartScenario();
        }
    }

    /// <summary>
    /// With a loading screen, the main menu load waits until its appear animation finishes;
    /// base.Quit runs straight away in both branches, before that load happens.
    /// </summary>
    public override void Quit()
    {
        LoadingScreen loadingScreen = UIController.Find<LoadingScreen>();
        if (loadingScreen)
        {
            loadingScreen.appearAnimation.onFinished += a => Game.LoadMainMenu();
            loadingScreen.Show();
        }
        else
        {
            Game.LoadMainMenu();
        }

        base.Quit();
    }

    /// <summary>
    /// Only the human player's surrender ends the match, and it does so with a null winner; an AI
    /// faction's surrender is ignored.
    /// </summary>
    public override void Surrender(Faction faction)
    {
        if (faction.player)
        {
            Complete(null);
        }
    }

    /// <summary>
    /// Called when a point gets a new owner. The point is added to the new owner's list and dropped
    /// from each enemy's list. An enemy counts as beaten when it is a player with no points left,
    /// or an AI with no structures on any of its points. Example in PvEvE: AI A takes the player's
    /// last point, so the player counts as beaten (1), but AI B still has structures, so 1 of 2
    /// does not end the match.
    /// </summary>
    private void OnControlPointFactionSet(ControlPoint coutrolPoint, Faction faction)
    {
        // Once the scenario is completed, later captures change nothing, not even factionsPoints.
        if (!completed)
        {
            factionsPoints[faction].Add(coutrolPoint);
            int losted = 0;
            // Only this faction's enemies lose the point; a faction not listed as an enemy keeps
            // it in its own list as well.
            for (int i = 0; i < faction.enemies.Count; i++)
            {
                Faction enemy = faction.enemies[i];
                if (factionsPoints[enemy].Contains(coutrolPoint))
                    factionsPoints[enemy].Remove(coutrolPoint);

                if (enemy.player)
                {
                    if (factionsPoints[enemy].Count == 0)
                        losted++;
                }
                else
                {
                    int structCount = 0;
                    for (int pointIndex = 0; pointIndex < factionsPoints[enemy].Count; pointIndex++)
                    {
                        structCount += factionsPoints[enemy][pointIndex].GetStructuresCount();
                    }

                    if (structCount == 0)
                        losted++;
                }
            }

            // Because the test compares against the enemy count, a faction with no enemies would
            // win on its first capture, since 0 equals 0.
            if (losted == faction.enemies.Count)
                Complete(faction);
        }
    }

    /// <summary>
    /// Marks the faction as human-controlled and takes its id out of the pool, so
    /// InstantiateEnemyFaction cannot draw the same prefab.
    /// </summary>
    private Faction InstantiatePlayerFaction(int id)
    {
        Faction faction = factionPrefabs[id].Instantiate();
        faction.ally = true;
        faction.player = true;
        factionsIds.Remove(id);
        return faction;
    }

    private Faction InstantiateEnemyFaction()
    {
        // Integer Random.Range excludes its upper bound, so any remaining pool entry can be drawn;
        // pool [1,3] gives index 0 or 1, meaning id 1 or 3.
        int id = factionsIds[UnityEngine.Random.Range(0, factionsIds.Count)];
        factionsIds.Remove(id);
        return factionPrefabs[id].Instantiate();
    }

    /// <summary>
    /// Spectated AI match with two teams. Side A factions take start points 0..sideACount-1 and
    /// side B the next ones. Each faction lists only the other side as enemies, so teammates never
    /// count toward each other's win. With the defaults, factions are [A0, B0, B1] on start points
    /// 0, 1 and 2.
    /// </summary>
    private void InitAIOppositionScenario(Map map, int sideACount = 1, int sideBCount = 2)
    {
        List<Faction> sideA = new List<Faction>();
        List<Faction> sideB = new List<Faction>();

        for (int i = 0; i < sideACount; i++)
        {
            Faction faction = InstantiateEnemyFaction();
            faction.ally = true;
            sideA.Add(faction);
            factions.Add(faction);
        }

        for (int i = 0; i < sideBCount; i++)
        {
            Faction faction = InstantiateEnemyFaction();
            faction.ally = true;
            sideB.Add(faction);
            factions.Add(faction);
        }

        for (int i = 0; i < factions.Count; i++)
        {
            Faction faction = factions[i];
            ControlPoint startPoint = map.GetStartPoint(i);

            faction.Init(startPoint);

            if (sideA.Contains(faction))
            {
                foreach (Faction enemy in sideB)
                {
                    faction.AddEnemy(enemy); 
                }
            }
            else
            {
                foreach (Faction enemy in sideA)
                {
                    faction.AddEnemy(enemy);
                }
            }

            // In this mode each AI gets a randomly chosen bot prefab instead of one picked by
            // difficulty.
            AIController controller = botControllerPrefabs[UnityEngine.Random.Range(0, botControllerPrefabs.Length)].Instantiate();
            controller.Init(this, faction, startPoint);

            InitStartConditions(faction, startPoint);
        }

        // The player only watches; the view starts at a randomly chosen faction's start point.
        int spectatorIndex = UnityEngine.Random.Range(0, factions.Count);
        this.playerController.SetSpectator(this, map.GetStartPoint(spectatorIndex), factions[spectatorIndex]);
    }

    /// <summary>
    /// Free-for-all between aiCount AI factions. Every AI uses the last bot prefab in the array,
    /// whatever difficulty is set to.
    /// </summary>
    private void InitAIvsAI(Map map, int aiCount = 2)
    {
        for (int i = 0; i < aiCount; i++)
        {
            Faction faction = InstantiateEnemyFaction();
            faction.ally = true;
            factions.Add(faction);
        }

        for (int i = 0; i < factions.Count; i++)
        {
            Faction faction = factions[i];
            ControlPoint startPoint = map.GetStartPoint(i);

            faction.Init(startPoint);

            foreach (Faction enemy in factions)
            {
                if(enemy != faction)
                {
                    faction.AddEnemy(enemy);
                }
            }

            AIController controller = botControllerPrefabs[botControllerPrefabs.Length - 1].Instantiate();
            controller.Init(this, faction, startPoint);

            InitStartConditions(faction, startPoint);
        }

        int spectatorIndex = UnityEngine.Random.Range(0, factions.Count);
        this.playerController.SetSpectator(this, map.GetStartPoint(spectatorIndex), factions[spectatorIndex]);
    }

    /// <summary>
    /// Player against enemiesCount AIs. The player is always index 0 and so gets start point 0. The
    /// AIs list only the player as an enemy, so in OnControlPointFactionSet an AI can only beat the
    /// player, never another AI.
    /// </summary>
    private void InitOppositionScenario(Map map, int enemiesCount = 1)
    {
        Faction player = InstantiatePlayerFaction(Player.faction);
        factions.Add(player);

        for(int i = 0; i < enemiesCount; i++)
        {
            Faction enemy = InstantiateEnemyFaction();
            factions.Add(enemy);
        }

        for (int i = 0; i < factions.Count; i++)
        {
            Faction faction = factions[i];
            ControlPoint startPoint = map.GetStartPoint(i);

            faction.Init(startPoint);

            if (faction.player)
            {
                foreach (Faction enemy in factions)
                {
                    if(enemy != faction)
                    {
                        faction.AddEnemy(enemy);
                    }
                }
                this.playerController.Init(this, startPoint, faction);
            }
            else
            {
                faction.AddEnemy(player);
                // difficulty is used directly as the index into botControllerPrefabs.
                AIController controller = botControllerPrefabs[difficulty].Instantiate();
                controller.Init(this, faction, startPoint);
            }

            

            InitStartConditions(faction, startPoint);
        }
    }

    /// <summary>
    /// Free-for-all with the player at start point 0 and enemiesCount AIs; every faction lists all
    /// others as enemies, so an AI wins only after beating the player and every other AI.
    /// </summary>
    private void InitMeleeScenario(Map map, int enemiesCount = 1)
    {

        Faction player = InstantiatePlayerFaction(Player.faction);
        factions.Add(player);

        for (int i = 0; i < enemiesCount; i++)
        {
            Faction enemy = InstantiateEnemyFaction();
            factions.Add(enemy);
        }

        for (int i = 0; i < factions.Count; i++)
        {
            Faction faction = factions[i];
            ControlPoint startPoint = map.GetStartPoint(i);

            faction.Init(startPoint);

            foreach (Faction enemy in factions)
            {
                if (enemy != faction)
                {
                    faction.AddEnemy(enemy);
                }
            }

            if (faction.player)
            {
                this.playerController.Init(this, startPoint, faction);
            }
            else
            {
                AIController controller = botControllerPrefabs[difficulty].Instantiate();
                controller.Init(this, faction, startPoint);
            }

            InitStartConditions(faction, startPoint);
        }
    }

    /// <summary>
    /// Gives a faction its opening assets at its start point: a refinery on the platform
    /// GetOptimalResourcesPlatform returns, if any, and one default unit.
    /// </summary>
    private void InitStartConditions(Faction faction, ControlPoint controlPoint)
    {
        Platform resPlatform = controlPoint.GetOptimalResourcesPlatform();
        if (resPlatform != null)
        {
            faction.constructor.ConstructStructure(resPlatform, REFINERY_INDEX, true);
        }

        Transform rallyPoint = controlPoint.rallyPoint;
        if (rallyPoint != null)
        {
            // The unit spawns one world unit past the rally point, on the line from the control
            // point through it. Control point (0,0,0) and rally (3,0,4) give direction (0.6,0,0.8)
            // and spawn (3.6,0,4.8). If the two positions coincide, normalized yields zero and the
            // unit spawns on the rally point.
            Vector3 position = rallyPoint.position + (rallyPoint.position - controlPoint.position).normalized;
            faction.constructor.ConstructUnit(position, rallyPoint.rotation, DEFAULT_CHASSIS, DEFAULT_WEAPON);
        }
    }

    /// <summary>
    /// Inspector context-menu shortcuts that only write mode to PlayerPrefs; the new mode takes
    /// effect the next time Start runs.
    /// </summary>
    [ContextMenu("Player vs AI Mode")]
    private void PvE()
    {
        mode = Mode.PvE;
    }

    [ContextMenu("Player vs AI vs AI Mode")]
    private void PvEvE()
    {
        mode = Mode.PvEvE;
    }

    [ContextMenu("Player vs 2 AI Mode")]
    private void PvEE()
    {
        mode = Mode.PvEE;
    }

    [ContextMenu("AI vs AI Mode")]
    private void EvE()
    {
        mode = Mode.EvE;
    }

    [ContextMenu("AI vs AI vs AI Mode")]
    private void EvEvE()
    {
        mode = Mode.EvEvE;
    }

    [ContextMenu("AI vs 2 AI Mode")]
    private void EvEE()
    {
        mode = Mode.EvEE;
    }

    [ContextMenu("None Mode")]
    private void NoneMode()
    {
        mode = Mode.None;
    }
}
