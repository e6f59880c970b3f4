/*
 * Setup screen for a custom game: tabs pick faction, mode and difficulty, and arrow buttons cycle
 * through maps. Start writes the choices into the shared static settings and loads the chosen
 * map's scene. On Start the screen restores mode, difficulty and map from CustomScenario, and
 * ViewWillAppear reapplies them with the faction taken from Player, so the tabs and previews match
 * the last settings. Changing faction writes Player.faction and tints mainMaterial at once, before
 * Start is pressed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CustomGameScreen : UIScreen
{
    public CustomGameData data;
    public Material mainMaterial;
    public UIButton closeButton;
    public UIButton startButton;
    public List<UITabButton> factionsTabs;
    public List<UITabButton> modsTabs;
    public List<UITabButton> difficultyTabs;
    public UIButton nextMapButton;
    public UIButton prevMapButton;
    public UIView mapView;

    private int selectedFaction;
    private int selectedMode;
    private int selectedDifficulty;
    private int selectedMapIndex;

    void Start()
    {
        closeButton.onClicked += ( button ) => { Close(); };
        startButton.onClicked += OnStartButtonClicked;

        for( int i = 0; i < factionsTabs.Count; i++ )
        {
            factionsTabs[i].onClicked += OnFactionTabClicked;
        }
        for( int i = 0; i < modsTabs.Count; i++ )
        {
            modsTabs[i].onClicked += OnModeTabClicked;
        }
        for( int i = 0; i < difficultyTabs.Count; i++ )
        {
            difficultyTabs[i].onClicked += OnDifficultyTabClicked;
        }

        nextMapButton.onClicked += ( a ) => { SelectMap( selectedMapIndex + 1, 1 ); };
        // The direction tells SelectMap which way to step past maps that the current mode rejects.
        prevMapButton.onClicked += ( a ) => { SelectMap( selectedMapIndex - 1, -1 ); };

        // The mode enum is stored as an int so it can index modsTabs directly.
        selectedMode = (int)CustomScenario.mode;
        selectedDifficulty = CustomScenario.difficulty;
        selectedMapIndex = CustomScenario.mapIndex;
    }

    void OnStartButtonClicked( UIButton button )
    {
        Player.faction = selectedFaction;

        CustomScenario.mode = (CustomScenario.Mode)selectedMode;
        CustomScenario.difficulty = selectedDifficulty;
        CustomScenario.mapIndex = selectedMapIndex;

        ScenarioLoader.id = ScenarioLoader.CUSTOM_GAME;

        var loadingScreen = UIController.Find<LoadingScreen>();
        if ( loadingScreen != null )
        {
            // When a loading screen exists, the scene loads only after its appear animation
            // finishes; otherwise it loads at once.
            loadingScreen.appearAnimation.onFinished += ( a ) => {
                Game.LoadScene( data.maps[selectedMapIndex].name );
            };
            loadingScreen.Show();
        }
        else
        {
            Game.LoadScene( data.maps[selectedMapIndex].name );
        }
    }

    void OnDifficultyTabClicked( UITabButton button )
    {
        SelectDifficulty( difficultyTabs.IndexOf( button ) );
    }

    void OnModeTabClicked( UITabButton button )
    {
        SelectMode( modsTabs.IndexOf( button ) );
        // The current map is rechecked against the new mode, so switching to a mode above 0 moves
        // off a map with fewer than 3 players.
        SelectMap( selectedMapIndex, 1 );
    }

    void OnFactionTabClicked( UITabButton button )
    {
        SelectFaction( factionsTabs.IndexOf( button ) );
    }

    public override void ViewWillAppear()
    {
        SelectFaction( Player.faction );
        SelectMode( selectedMode );
        SelectDifficulty( selectedDifficulty );
        SelectMap( selectedMapIndex, 1 );
    }

    //-------------------------------------------------------------------------------------------------
    private void SelectMap( int value, int direction = 1 )
    {
        // Out-of-range indices wrap: with 5 maps, 5 becomes 0 and -1 becomes 4.
        selectedMapIndex = value < 0 ? data.maps.Length - 1 : value % data.maps.Length;
        // Modes above 0 need a map with at least 3 players. The loop steps in the given direction,
        // wrapping the same way, and stops only when it reaches such a map.
        if ( selectedMode > 0 )
        {
            while( data.maps[selectedMapIndex].playersCount < 3 )
            {
                selectedMapIndex = selectedMapIndex + direction;
                selectedMapIndex = selectedMapIndex < 0 ? data.maps.Length - 1 : selectedMapIndex % data.maps.Length;
            }
        }
        mapView.texture = data.maps[selectedMapIndex].icon;
    }
    //-------------------------------------------------------------------------------------------------
    private void SelectFaction( int value )
    {
        Player.faction = value;
        selectedFaction = value;
        for( int i = 0; i < factionsTabs.Count; i++ )
        {
            factionsTabs[i].selected = (i == selectedFaction);
        }

        // The selected faction's color is written into mainMaterial, tinting whatever renders with
        // that material.
        mainMaterial.color = data.factions[selectedFaction].color;
    }
    //-------------------------------------------------------------------------------------------------
    private void SelectMode( int value )
    {
        selectedMode = value;
        for( int i = 0; i < modsTabs.Count; i++ )
        {
            modsTabs[i].selected = (i == selectedMode);
        }
    }
    //-------------------------------------------------------------------------------------------------
    private void SelectDifficulty( int value )
    {
        selectedDifficulty = value;
        for( int i = 0; i < difficultyTabs.Count; i++ )
        {
            difficultyTabs[i].selected = (i == selectedDifficulty);
        }
    }
}
