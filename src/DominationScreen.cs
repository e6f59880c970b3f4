/*
 * Drives the campaign map screen for the player's chosen faction. Show either restores a saved
 * campaign (owners reloaded from PlayerPrefs, then one turn for each enemy) or starts a new one
 * (start locations claimed, resources dealt randomly to areas). InitDominationMap then computes
 * tiers, opens the zones next to player territory, totals resources and research, and picks which
 * dialog opens after the appear animation. Touching a zone selects it and fills the info bar and
 * force bar. The start button writes the battle setup into DominationScenario and then loads the
 * zone's map.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class DominationScreen : UIScreen
{
    private const int MAX_RESOURCES = 500;
    private const int DEFAULT_RESOURCES = 100;
    private const int MIN_TIER = 0;
    private const int MAX_TIER = 3;
    private const int MAX_FORCES = 4;
    private const int MAX_FORCES_AREAS = 6;
    private const int PATH_TO_TIER_OFFSET = -2;
    private const int PATH_TO_ZONE_OFFSET = -1;

    public enum AppearDialog
    {
        None,
        Tutorial,
        Technology,
        Congratulation
    }

    public DominationGameData data;
    public Material mainMaterial;

    public UIButton closeButton;
    public UIButton startButton;
    public InteractiveElementController interactiveController;
    public DominationMap dominationMap;
    public DominationMapEnemyController enemyController;
    public UIMapInfoBar infoBar;
    public UIProgressField resourcesBar;
    public UIProgressField researchBar;
    public UIPointArrowView pointArrowView;
    public TechnologyDialog technologyDialog;
    public CongratulationDialog congratulationDialog;
    public ConfirmDialog tutorialDialog;
    public UnitRenderer unitRenderer;

    private SoundManager soundManager;
    private DominationMapElement targetElement;
    private int factionID;
    private AppearDialog appearDialog;

    /// <summary>
    /// Extra enemy resources, indexed by the target's tier; tiers above the last entry use 200.
    /// </summary>
    private int[] enemyResourcesPerTier = new int[] { 0, 50, 100, 200};

    /// <summary>
    /// Both rely on Show having set factionID, and on factions and startLocations sharing the same
    /// index order.
    /// </summary>
    private Faction playerFaction { get { return data.factions[factionID]; } }
    private DominationMapElement playerStartElement { get { return dominationMap.startLocations[factionID]; } }

    #region UnityLifecycle

    private void Start()
    {
        startButton.onClicked += OnStartButtonClicked;
        closeButton.onClicked += (a) => Close();
        interactiveController.onElementTouch += OnElementTouch;
        soundManager = SoundManager.Find();

        appearAnimation.onFinished += OnAppearAnimationFinished;
        congratulationDialog.onClosed += OnCongratulationClosed;
        tutorialDialog.onCancelClicked += OnTutorialCancelClicked;
        tutorialDialog.onConfirmClicked += OnTutorialConfirmClicked;
    }

    /// <summary>
    /// Loads the tutorial map once the loading screen has finished appearing, or immediately when
    /// there is no loading screen.
    /// </summary>
    private void OnTutorialConfirmClicked(ConfirmDialog dialog)
    {
        dialog.Close();
        
        var loadingScreen = UIController.Find<LoadingScreen>();
        if (loadingScreen != null)
        {
            loadingScreen.appearAnimation.onFinished += (animation) => Game.LoadScene(data.tutorialMap);
            loadingScreen.Show();
        }
        else
        {
            Game.LoadScene(data.tutorialMap);
        }
    }

    private void OnTutorialCancelClicked(ConfirmDialog dialog)
    {
        DominationScenario.CompleteTutorial();
        dialog.Close();
    }

    /// <summary>
    /// Budget example: a tier 2 capital gives 100 + 100 + 100 = 300 enemy resources. targetElement
    /// must already be set, which InitDominationMap does when any zone is open.
    /// </summary>
    private void OnStartButtonClicked(UIButton button)
    {
        var resources = DEFAULT_RESOURCES;
        // GetEnemies also picks and saves the zone's map when it has none, so it must run before
        // mapName is read for loading.
        var enemies = GetEnemies(targetElement);
        resources += enemyResourcesPerTier[Mathf.Min(targetElement.tier, enemyResourcesPerTier.Length - 1)];

        if (targetElement.capital)
        {
            resources += DEFAULT_RESOURCES;
        }

        DominationScenario.zone = targetElement.zoneName;
        DominationScenario.enemies = enemies.ToArray();
        // Enemies always start one technology level ahead of the player.
        DominationScenario.enemyTechLevel = DominationScenario.playerTechLevel + 1;
        DominationScenario.enemyResources = resources;
        DominationScenario.enemyDifficulty = targetElement.tier;

        ScenarioLoader.id = ScenarioLoader.DOMINATION_GAME;

        var loadingScreen = UIController.Find<LoadingScreen>();
        if (loadingScreen != null)
        {
            loadingScreen.appearAnimation.onFinished += (animation) => Game.LoadScene(targetElement.mapName);
            loadingScreen.Show();
        }
        else
        {
            Game.LoadScene(targetElement.mapName);
        }
    }

    private void OnElementTouch(InteractiveElement element)
    {
        DominationMapElement mapElement = element as DominationMapElement;
        if (mapElement != null)
        {
            soundManager.PlaySound(SoundManager.Sound.Select);
            SetTargetElement(mapElement);
        }
    }

    private void OnCongratulationClosed(UIScreen screen)
    {
        Close();
    }
    #endregion

    #region Public Methods 
    /// <summary>
    /// Order matters here. DominationScenario.id is set before any element property is read,
    /// because every saved key includes it, and the map is reset before factions are reapplied.
    /// </summary>
    public void Show(int id)
    {
        factionID = id;
        
        DominationScenario.id = id;
        Player.faction = id;
        
        dominationMap.Reset();
        appearDialog = AppearDialog.None;

        // Saved campaign: owners are reloaded from PlayerPrefs, every zone starts disabled, then
        // each other faction takes its once-per-session enemy turn.
        if (DominationScenario.IsScenarioInProgress(id))
        {
            for (int i = 0; i < dominationMap.elements.Count; i++)
            {
                var element = dominationMap.elements[i];
                if (element.hasFaction)
                {
                    element.SetFaction(data.factions[element.factionID]);
                }
                element.SetDisable(true);
            }

            for (int i = 0; i < data.factions.Length; i++)
            {
                if (i != id)
                {
                    enemyController.UpdateEnemyLogic(i);
                }
            }
        }
        else
        {
            // New campaign: start location i goes to faction i, both in the save and in memory,
            // and then resources are dealt out.
            for (int i = 0; i < data.factions.Length; i++)
            {
                var factionElement = dominationMap.startLocations[i];
                factionElement.factionID = i;
                factionElement.SetFaction(data.factions[i]);
            }

            for (int i = 0; i < dominationMap.elements.Count; i++)
            {
                dominationMap.elements[i].SetDisable(true);
            }

            InitMapResources();
        }

        mainMaterial.color = data.factions[id].color;
        InitDominationMap();
        Show();
    }

    /// <summary>
    /// Shuffles the resource sets by drawing randomly without replacement, then gives area i set i,
    /// element by element. There must be at least as many sets as areas, and each set must be at
    /// least as long as its area.
    /// </summary>
    private void InitMapResources()
    {
        var sourceResourcesSets = new List<DominationMap.MapResourcesSet>(dominationMap.resourcesSets);
        var resourceSets = new List<DominationMap.MapResourcesSet>();
        
        while (sourceResourcesSets.Count > 0)
        {
            var resourcesSet = sourceResourcesSets[UnityEngine.Random.Range(0, sourceResourcesSets.Count)];
            resourceSets.Add(resourcesSet);
            sourceResourcesSets.Remove(resourcesSet);
        }

        for (int i = 0; i < dominationMap.areas.Count; i++)
        {
            var zone = dominationMap.areas[i];
            for (int t = 0; t < zone.elements.Count; t++)
            {

                var element = zone.elements[t];
                var resources = resourceSets[i].elements[t];

                element.research = resources.research;
                element.resources = resources.resources;
            }
        }
    }

    /// <summary>
    /// Tier example: a zone at path length 4 from the player's start gets 4 - 2 = 2; length 1 gives
    /// 0 after clamping, and length 7 gives 3.
    /// </summary>
    private void InitDominationMap()
    {
        var ungainedFactionElements = new List<DominationMapElement>();
        var resources = DEFAULT_RESOURCES;
        var research = 0f;
        
        for (int i = 0; i < dominationMap.elements.Count; i++)
        {
            var element = dominationMap.elements[i];

            element.tier = Mathf.Clamp(dominationMap.GetPathLength(element, playerStartElement) + PATH_TO_TIER_OFFSET, MIN_TIER, MAX_TIER);
            element.capital = dominationMap.startLocations.Contains(element);
            
            if (element.faction == playerFaction)
            {
                for (int t = 0; t < element.connections.Count; t++)
                {
                    var connectedElement = element.connections[t];

                    // Only neighbours that are still disabled are added and enabled, so a zone
                    // bordering two player zones is listed once.
                    if (connectedElement.faction != playerFaction && connectedElement.disable)
                    {
                        ungainedFactionElements.Add(connectedElement);
                        connectedElement.SetDisable(false);
                    }
                }

                // Totals start at 100 resources and 0 research, then add each player-owned zone's
                // values.
                resources += element.resources;
                research += element.research;
            }
        }

        // The integer part of research is the technology level and the fraction is progress toward
        // the next one: 2.35 gives level 2 and a bar at 35%.
        var technologyLevel = (int)research;

        resourcesBar.SetValue(resources.ToString(), resources / (float)MAX_RESOURCES);
        researchBar.SetValue(String.Format("{0}%", Mathf.RoundToInt((research - technologyLevel) * 100f)), research - technologyLevel);

        // A later tutorial or congratulation choice overwrites this, so the technology dialog
        // opens only when neither of those applies.
        if (technologyLevel > DominationScenario.playerTechLevel)
        {
            appearDialog = AppearDialog.Technology;
        }
       
        DominationScenario.resources = resources;
        DominationScenario.research = research;

        if (ungainedFactionElements.Count > 0)
        {
            // The open zone closest in straight-line distance to the player's start becomes the
            // default target; forced reapplies the selection even when it is unchanged.
            SetTargetElement(GetClosestElement(ungainedFactionElements, playerStartElement.position), true);

            if (!DominationScenario.IsTutorialDone())
            {
                appearDialog = AppearDialog.Tutorial;
            }
        }
        else
        {
			// No open zone means no player zone borders a zone of another owner. The arrow is
			// hidden, the info bar shows the player's start, and the congratulation dialog is
			// queued.
			pointArrowView.disable = true;
            infoBar.SetParams(playerStartElement.zoneName, playerStartElement.resources, playerStartElement.research);
			infoBar.forceBar.SetColorScheme(factionID);
            appearDialog = AppearDialog.Congratulation;
        }
    }

    /// <summary>
    /// Runs after the screen's appear animation and opens whichever dialog InitDominationMap chose;
    /// None opens nothing.
    /// </summary>
    private void OnAppearAnimationFinished(UIAnimation animation)
    {
        switch (appearDialog)
        {
            case AppearDialog.Tutorial:
                {
                    tutorialDialog.Show();

                    tutorialDialog.onCancelClicked += (a) => 
                    {
                        tutorialDialog.Close();
                    };

                    tutorialDialog.onConfirmClicked += (a) =>
                    {                       
                    };
                }
                break;
            case AppearDialog.Technology:
                {
                    // Entry playerTechLevel - 1 is shown, so tech level 1 shows entry 0. The
                    // structure is rendered into the dialog's icon texture in the player's
                    // colours.
                    var index = DominationScenario.playerTechLevel - 1;
                    var structure = data.GetTechnology(index);

                    unitRenderer.SetColorScheme(playerFaction.colorSchemeId);
                    unitRenderer.RenderStructure(structure.name, technologyDialog.icon);

                    technologyDialog.title = structure.title;
                    technologyDialog.description = data.GetTechnologyDescription(index);
                    technologyDialog.Show();
                }
                break;
            case AppearDialog.Congratulation:
                congratulationDialog.Show();
                break;
        }
    }

    #endregion

    #region Private Methods
    /// <summary>
    /// Selects a zone, points the arrow at it from the player-owned neighbour nearest the player's
    /// start, and fills the info bar. Without forced, touching the zone that is already selected
    /// does nothing.
    /// </summary>
    private void SetTargetElement(DominationMapElement element, bool forced = false)
    {
        if (forced || targetElement != element)
        {
            if (targetElement != null)
            {
                targetElement.SetSelect(false);
            }

            targetElement = element;

            // pointElement is the target's player-owned neighbour that lies nearest the player's
            // start; the target is expected to have one.
            var pointElement = GetClosestElement(targetElement.connections, playerStartElement.position, playerFaction);

			pointArrowView.disable = false;
            pointArrowView.SetColorScheme(this.factionID);
            pointArrowView.SetPoint(pointElement.position, targetElement.position);

            targetElement.SetSelect(true);

            infoBar.SetParams(element.zoneName, element.resources, element.research);
            
            // Unowned target: the player's forces fill 4 - tier areas on the side facing the
            // player's start, for example 2 areas at tier 2.
            if (targetElement.faction == null)
            {
                infoBar.forceBar.SetColorScheme(-1);
                infoBar.forceBar.SetArea(playerStartElement.position - targetElement.position, MAX_FORCES - targetElement.tier, factionID);
            }
            else
            {
                infoBar.forceBar.SetColorScheme(data.GetFactionIndex(targetElement.faction));
                var enemies = GetEnemies(targetElement);
                
                // With several enemies, each enemy other than the owner gets 6 / count areas
                // toward its start, and the player gets min(4 - tier, 6 / (count + 1)). With 3
                // enemies that is 2 areas each, and min(4 - tier, 1) for the player. The owner's
                // colour is the base colour set by SetColorScheme.
                if (enemies.Count > 1)
                {
                    for (int i = 0; i < enemies.Count; i++)
                    {
                        var factionId = enemies[i];
                        var faction = data.factions[factionId];
                        if (faction != playerFaction && faction != targetElement.faction)
                        {
                            var startPosition = dominationMap.startLocations[factionId].position;
                            infoBar.forceBar.SetArea(startPosition - targetElement.position, MAX_FORCES_AREAS / enemies.Count, factionId);
                        }
                    }
                    infoBar.forceBar.SetArea(playerStartElement.position - targetElement.position, Mathf.Min(MAX_FORCES - targetElement.tier, MAX_FORCES_AREAS / (enemies.Count + 1)), factionID);
                }
                else
                {
                    infoBar.forceBar.SetArea(playerStartElement.position - targetElement.position, MAX_FORCES - targetElement.tier, factionID);
                }
            }
        }
    }

    /// <summary>
    /// Returns the index of the faction, other than the given one, whose start location has the
    /// shortest path to the zone. The first index wins ties, and -1 is returned when no other
    /// faction exists.
    /// </summary>
    private int GetClosestEnemy(DominationMapElement mapElement, Faction faction)
    {
        int enemyFactionIndex = -1;
        var minLength = int.MaxValue;

        for (int i = 0; i < data.factions.Length; i++)
        {
            if (data.factions[i] != faction)
            {
                var pathLength = dominationMap.GetPathLength(mapElement, dominationMap.startLocations[i]);
                if(pathLength < minLength)
                {
                    minLength = pathLength;
                    enemyFactionIndex = i;
                }
            }
        }

        return enemyFactionIndex;
    }

    /// <summary>
    /// Lists faction indices for a battle on this zone: the owner first, then each distinct
    /// non-player owner of a neighbour. An unowned zone gets the closest enemy instead. The list is
    /// then cut from the end to fit the map's player count, minus one place for the player.
    /// </summary>
    private List<int> GetEnemies(DominationMapElement mapElement)
    {
        var enemies = new List<int>();

        if (mapElement.faction != null)
        {
            enemies.Add(data.GetFactionIndex(mapElement.faction));
            for (int i = 0; i < mapElement.connections.Count; i++)
            {
                var element = mapElement.connections[i];
                if (element.faction != null && element.faction != playerFaction)
                {
                    var enemyId = data.GetFactionIndex(element.faction);

                    if (!enemies.Contains(enemyId))
                    {
                        enemies.Add(enemyId);
                    }
                }
            }
        }
        else
        {
            enemies.Add(GetClosestEnemy(mapElement, playerFaction));
        }

        if (!mapElement.hasMap)
        {
            // Chosen once with room for the enemies plus the player, then saved, so later calls
            // reuse the same map.
            mapElement.mapName = data.GetRandomMap(factionID, mapElement.tier, enemies.Count + 1).name;
        }

        var enemiesMax = data.GetMaxPlayersOnMap(mapElement.mapName) - 1;

        while (enemies.Count > enemiesMax)
        {
            enemies.RemoveAt(enemies.Count - 1);
        }

        return enemies;
    }

    /// <summary>
    /// Returns the nearest element by squared distance to point, optionally counting only those
    /// owned by faction. The first element wins ties, and null is returned when none match.
    /// </summary>
    private DominationMapElement GetClosestElement(List<DominationMapElement> elements, Vector3 point, Faction faction = null)
    {
        DominationMapElement closestElement = null;
        float minSqrDistance = float.PositiveInfinity;

        for (int i = 0; i < elements.Count; i++)
        {
            if (faction == null || elements[i].faction == faction)
            {
                var dir = elements[i].position - point;
                if (dir.sqrMagnitude < minSqrDistance)
                {
                    minSqrDistance = dir.sqrMagnitude;
                    closestElement = elements[i];
                }
            }
        }
        return closestElement;
    }

    private void Update()
    {
        // Closing needs an Escape press and release while the screen is shown and neither dialog
        // is open; isFocused ensures that a release on its own does not close the screen.
        if (show && !tutorialDialog.show && !technologyDialog.show)
        {           
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                isFocused = true;
            }

            if (isFocused && Input.GetKeyUp(KeyCode.Escape))
            {
                isFocused = false;
                Close();
            }           
        }
    }
    #endregion
}
