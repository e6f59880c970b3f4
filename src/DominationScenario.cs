/*
 * Runs one battle of a persistent domination campaign and stores its outcome. All campaign state
 * lives in PlayerPrefs under keys formatted with the current id, so every static property reads or
 * writes the slot that id selects. Start builds the player faction and as many saved enemies as
 * the map allows, and hooks control points to the same capture rule as the skirmish modes.
 * Complete turns the result into CompleteSession, which records a captured zone and progress on
 * victory and always advances the session counter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DominationScenario : Scenario
{
    /// <summary>
    /// Only this key is not formatted with id; it selects the slot all other campaign keys use, and
    /// InitPlayers also uses id as the player's index into factionPrefabs.
    /// </summary>
    private const string ID_KEY = "scenario.domination.id";
    private const string PROGRESS_FORMAT = "scenario.domination.{0}.progress";
    private const string SESSION_FORMAT = "scenario.domination.{0}.session";
    private const string TUTORIAL_KEY = "scenario.domination.tutorial";
    private const string RESEARCH_FORMAT = "scenario.domination.{0}.research";
    private const string RESOURCES_FORMAT = "scenario.domination.{0}.resources";
    private const string ZONE_FORMAT = "scenario.domination.{0}.zone";
    private const string ENEMIES_FORMAT = "scenario.domination.{0}.enemies";
    private const string ENEMY_TECH_FORMAT = "scenario.domination.{0}.enemy.tech";
    private const string ENEMY_RESOURCES_FORMAT = "scenario.domination.{0}.enemy.resources";
    private const string ENEMY_DIFFICULTY_FORMAT = "scenario.domination.{0}.enemy.difficulty";

    private const int DEFAULT_CHASSIS = 0;
    private const int DEFAULT_WEAPON = 0;
    private const int REFINERY_INDEX = 0;
    private const int AREAS_COUNT = 15;

    public AIController[] botControllerPrefabs;
    public DominationGameData data;

    private ControlPoint[] coutrolPoints;
    private Dictionary<Faction, List<ControlPoint>> factionsPoints = new Dictionary<Faction, List<ControlPoint>>();

    public static float research
    {
        get { return PlayerPrefs.GetFloat(string.Format(RESEARCH_FORMAT, id), 0f); }
        set { PlayerPrefs.SetFloat(string.Format(RESEARCH_FORMAT, id), value); }
    }

    public static int resources
    {
        get { return PlayerPrefs.GetInt(string.Format(RESOURCES_FORMAT, id), 0); }
        set { PlayerPrefs.SetInt(string.Format(RESOURCES_FORMAT, id), value); }
    }

    public static int session
    {
        get { return PlayerPrefs.GetInt(string.Format(SESSION_FORMAT, id), 0); }
        set { PlayerPrefs.SetInt(string.Format(SESSION_FORMAT, id), value); }
    }

    /// <summary>
    /// Returns null when no zone has been saved for the current id.
    /// </summary>
    public static string zone
    {
        get { return PlayerPrefs.GetString(string.Format(ZONE_FORMAT, id), null); }
        set { PlayerPrefs.SetString(string.Format(ZONE_FORMAT, id), value); }
    }

    public static int id
    {
        get { return PlayerPrefs.GetInt(ID_KEY, 0); }
        set { PlayerPrefs.SetInt(ID_KEY, value); }
    }

    /// <summary>
    /// Each entry is an index into factionPrefabs for one enemy, in start-point order after the
    /// player.
    /// </summary>
    public static int[] enemies
    {
        get { return PlayerPrefsX.GetIntArray(string.Format(ENEMIES_FORMAT, id)); }
        set { PlayerPrefsX.SetIntArray(string.Format(ENEMIES_FORMAT, id), value); }
    }

    /// <summary>
    /// Truncates the stored research float, so 2.7 gives tech level 2.
    /// </summary>
    public static int playerTechLevel
    {
        get { return (int)research; }
    }

    public static int enemyTechLevel
    {
        get { return PlayerPrefs.GetInt(string.Format(ENEMY_TECH_FORMAT, id), 0); }
        set { PlayerPrefs.SetInt(string.Format(ENEMY_TECH_FORMAT, id), value); }
    }

    public static int enemyResources
    {
        get { return PlayerPrefs.GetInt(string.Format(ENEMY_RESOURCES_FORMAT, id), 0); }
        set { PlayerPrefs.SetInt(string.Format(ENEMY_RESOURCES_FORMAT, id), value); }
    }

    public static int enemyDifficulty
    {
        get { return PlayerPrefs.GetInt(string.Format(ENEMY_DIFFICULTY_FORMAT, id), 0); }
        set { PlayerPrefs.SetInt(string.Format(ENEMY_DIFFICULTY_FORMAT, id), value); }
    }

    /// <summary>
    /// Only the key's presence matters; the value 1 written by CompleteTutorial is never read.
    /// </summary>
    public static bool IsTutorialDone()
    {
        return PlayerPrefs.HasKey(TUTORIAL_KEY);
    }

    /// <summary>
    /// A session counts as in progress once its session key exists, which the first increment in
    /// CompleteSession creates.
    /// </summary>
    public static bool IsScenarioInProgress(int id)
    {
        return PlayerPrefs.HasKey(string.Format(SESSION_FORMAT, id));
    }

    /// <summary>
    /// Progress is the stored capture count divided by 14, so 7 captures give 0.5.
    /// </summary>
    public static float GetScenarioProgress(int id)
    {
        return PlayerPrefs.GetInt(string.Format(PROGRESS_FORMAT, id), 0) / 14f;
    }

    public static void IncreaseScenarioProgress(int id)
    {
        int count = PlayerPrefs.GetInt(string.Format(PROGRESS_FORMAT, id), 0);
        PlayerPrefs.SetInt(string.Format(PROGRESS_FORMAT, id), count + 1);
    }

    public static void CompleteTutorial()
    {
        PlayerPrefs.SetInt(TUTORIAL_KEY, 1);
    }

    /// <summary>
    /// Runs on every Complete. A win captures the saved zone and raises progress by one. Win or
    /// loss, session goes up by one.
    /// </summary>
    public static void CompleteSession(bool victory = false)
    {
        if (victory)
        {
            DominationMap.CaptureZone(DominationScenario.zone, id);
            IncreaseScenarioProgress(id);
        }
  
        session++;
    }

    private void Start()
    {
        Game.SetPause(false);

        factions = new List<Faction>();

        // Without a Map in the scene nothing is set up and StartScenario is never called.
        Map map = Map.Find();

        if (map != null)
        {
            InitPlayers(map);

            // Same wiring as the skirmish scenario: the handler is attached before Init, and each
            // point's starting owner gets a one-entry list in factionsPoints, which Dictionary.Add
            // rejects if a faction owns two points here.
            coutrolPoints = map.controlPoints;

            for (int i = 0; i < coutrolPoints.Length; i++)
            {
                ControlPoint controlPoint = coutrolPoints[i];

                controlPoint.onFactionSet += OnControlPointFactionSet;
                controlPoint.Init(this, true);

                if (controlPoint.faction != null)
                {
                    List<ControlPoint> points = new List<ControlPoint>();
                    points.Add(controlPoint);
                    factionsPoints.Add(controlPoint.faction, points);
                }
            }

            StartScenario();
        }
    }

    /// <summary>
    /// Same capture rule as in CustomScenario. Player enemies are beaten when they have no points
    /// left, AI enemies when their points hold no structures. Since InitPlayers makes every faction
    /// an enemy of all others, the player wins only by beating every AI.
    /// </summary>
    private void OnControlPointFactionSet(ControlPoint coutrolPoint, Faction faction)
    {
        if (!completed)
        {
            factionsPoints[faction].Add(coutrolPoint);
            int losted = 0;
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
                    for (int ii = 0; ii < factionsPoints[enemy].Count; ii++)
                    {
                        structCount += factionsPoints[enemy][ii].GetStructuresCount();
                    }

                    if (structCount == 0)
                        losted++;
                }
            }

            if (losted == faction.enemies.Count)
                Complete(faction);
        }
    }

    /// <summary>
    /// The player faction is added first, so it always gets start point 0; each side's tech level
    /// limits which structures it can build, and the saved resource counts are restored.
    /// </summary>
    private void InitPlayers(Map map)
    {
        Faction player = factionPrefabs[id].Instantiate();
        player.ally = true;
        player.player = true;
        player.constructor.SetUnavailableStructures(data.GetUnavailableStructures(player, playerTechLevel));
        player.SetResources(resources);
        factions.Add(player);

        for (int i = 0; i < enemies.Length; i++)
        {
            // Enemy i is added only while the map has room for it plus the player: maxPlayers 3
            // with enemies [4,1,2] keeps the first two and stops at the third.
            if (map.maxPlayers >= 2 + i)
            {
                Faction enemy = factionPrefabs[enemies[i]].Instantiate();
                enemy.constructor.SetUnavailableStructures(data.GetUnavailableStructures(enemy, enemyTechLevel));
                enemy.SetResources(enemyResources);
                factions.Add(enemy);
            }
            else break;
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
                // The stored difficulty is clamped to a valid prefab index, so 7 with three
                // prefabs picks index 2 and a negative value picks 0.
                AIController controller = botControllerPrefabs[Mathf.Clamp(enemyDifficulty, 0, botControllerPrefabs.Length - 1)].Instantiate();
                controller.Init(this, faction, startPoint);
            }

            InitStartConditions(faction, startPoint);
        }
    }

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
            // Spawns the starting unit one world unit past the rally point, away from the control
            // point, as in the skirmish scenario.
            Vector3 position = rallyPoint.position + (rallyPoint.position - controlPoint.position).normalized;
            faction.constructor.ConstructUnit(position, rallyPoint.rotation, DEFAULT_CHASSIS, DEFAULT_WEAPON);
        }
    }

    /// <summary>
    /// Returns to the domination screen, after the loading screen's appear animation when a loading
    /// screen exists; base.Quit runs immediately in both cases.
    /// </summary>
    public override void Quit()
    {
        LoadingScreen loadingScreen = UIController.Find<LoadingScreen>();
        if (loadingScreen)
        {
            loadingScreen.appearAnimation.onFinished += a => Game.LoadDominationScreen();
            loadingScreen.Show();
        }
        else
        {
            Game.LoadDominationScreen();
        }

        base.Quit();
    }

    /// <summary>
    /// Only the player's surrender ends the battle, passing a null winner on to Complete.
    /// </summary>
    public override void Surrender(Faction faction)
    {
        if (faction.player)
        {
            Complete(null);
        }
    }

    /// <summary>
    /// Victory is judged by comparing the winner with the player controller's faction, and
    /// CompleteSession writes that result to PlayerPrefs before base.Complete runs.
    /// </summary>
    public override void Complete(Faction winner)
    {
        CompleteSession(playerController.faction == winner);

        base.Complete(winner);
    }

    /// <summary>
    /// Unity otherwise writes PlayerPrefs to disk on a normal quit, so saving on pause keeps
    /// campaign progress if the app is closed while in the background.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            PlayerPrefs.Save();
        }
    }
}
