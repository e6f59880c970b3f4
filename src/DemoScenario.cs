/*
 * Sets up a still demo scene. It creates the player faction from its template as the allied
 * player, fills the HUD and unit icon, and moves the camera. It then initializes each player demo
 * element and optionally does the same for an enemy faction. Finally it opens the chosen screen
 * and, after snapshotDelya seconds, sets Time.timeScale to 0 to freeze the frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class DemoScenario : MonoBehaviour
{
    /// <summary>
    /// Setup for one side: faction template, starting control point, and the demo elements to run
    /// for that side.
    /// </summary>
    [System.Serializable]
    public class Setting
    {
        public Faction faction;
        public ControlPoint controlPoint;
        public List<DemoElement> elements;
    }

    public enum DemoScreen
    {
        HUD, Building, Constructor
    }

    /// <summary>
    /// Unit count and unit look shown on the HUD selection button.
    /// </summary>
    public int selectionUnitsCount;
    public int selectionUnitPlatform;
    public int selectionUnitWeapon;

    /// <summary>
    /// Values written into the HUD bars; resources is also given to the player faction.
    /// </summary>
    public int resources = 225;
    public int limit = 5;
    public int maxLimit = 10;

    public float snapshotDelya = 1f;

    public DemoScreen screen;
    public Setting playerSettings;
    public bool enableEnemy;
    public Setting enemySettings;

    public Transform screenLocation;

    private float timer;

    void Start()
    {
        var player = playerSettings.faction.Instantiate();
        player.ally = true;
        player.player = true;
        player.SetResources(resources);
        player.Init(playerSettings.controlPoint);

        InitHUD(player);
        InitCamera(screenLocation.position);

        for (int j = 0; j < playerSettings.elements.Count; j++)
        {
            playerSettings.elements[j].Init(player);
        }

        // The enemy faction is not marked ally or player and gets no HUD.
        if (enableEnemy)
        {
            var enemy = enemySettings.faction.Instantiate();
            enemy.Init(enemySettings.controlPoint);

            for (int j = 0; j < enemySettings.elements.Count; j++)
            {
                enemySettings.elements[j].Init(enemy);
            }
        }

        ShowScreen(screen);

        // Invoke follows scaled time, so any element delay or lifetime longer than snapshotDelya
        // stays pending once time is frozen.
        Invoke("Snapshot", snapshotDelya);
    }

    void Update()
    {
        timer += Time.deltaTime;
        Debug.Log(timer);
    }
    

    void InitCamera(Vector3 point)
    {
        PlayerContoller.Find().dynamicCamera.MoveTo(point, false);
    }

    void InitHUD(Faction playerFaction)
    {
        var hud = UIController.Find<HUD>();
        var unitRenderer = UnitRenderer.Find();
        unitRenderer.SetColorScheme(playerFaction.colorSchemeId);

        hud.Init(playerFaction);

        hud.resourcesBar.SetResources(resources, true);
        hud.resourcesBar.SetSupply(limit, maxLimit);

        hud.orderBar.Init(playerFaction.orderController);

        // Expects the selection button's view to be a UISelectionButtonView; its icon receives the
        // rendered unit.
        var view = hud.selectionButton.view as UISelectionButtonView;
        view.SetParams(selectionUnitsCount);

        unitRenderer.RenderUnit(selectionUnitPlatform, selectionUnitWeapon, view.icon);
    }

    void ShowScreen(DemoScreen screen)
    {
        var hud = UIController.Find<HUD>();
        switch (screen)
        {
            case DemoScreen.HUD:
                {hud.Show();}
                break;
            case DemoScreen.Building:
                {hud.buildingScreen.Show(); }
                break;
            case DemoScreen.Constructor:
                {hud.constructorScreen.Show(); }
                break;
        }
    }

    void Snapshot()
    {
        Time.timeScale = 0;
    }
}
