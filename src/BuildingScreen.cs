/*
 * Shows a grid of structure buttons for one faction and reports which one the player clicks, as an
 * index into the faction constructor's structures array. Init must run first. It binds the
 * faction, subscribes to its resource, construction and removal events, and records which
 * structures were available at that moment. UpdateInfromation then recomputes each button's
 * enabled state from requirements and payment. It runs when the screen appears and on each of
 * those events while the screen is shown. Show(platform) keeps the platform the menu was opened
 * for, so click listeners can read it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BuildingScreen : UIScreen
{
    public UIButton closeButton;
    public List<UIButton> buildingsButtons;

    private Faction faction;
    /// <summary>
    /// One entry per structure, true only for structures that passed the availability check in
    /// Init. Only those entries are refreshed later, so a structure that was unavailable at Init
    /// stays disabled for the screen's lifetime.
    /// </summary>
    private bool[] structuresMask;

    public Platform platform { get; private set; }

    public event Action<BuildingScreen, int> onBuildingButtonClicked;

    void Start()
    {
        closeButton.onClicked += ( button ) => { Close(); };

        for(int i=0;i<buildingsButtons.Count; i++)
        {
            buildingsButtons[i].onClicked += OnBuildingButtonClicked;
        }
    }

    void OnBuildingButtonClicked( UIButton button )
    {
        if ( onBuildingButtonClicked != null )
            onBuildingButtonClicked( this, buildingsButtons.IndexOf(button) );
    }

    public void Show( Platform platform )
    {
        // The platform is stored before showing, so it is already in place when the screen
        // appears.
        this.platform = platform;
        this.Show();
    }

    //-------------------------------------------------------------------------------------------------
    public void Init( Faction faction )
    {
        this.faction = faction;

        faction.onResourcesUpdated += OnFactionResourcesUpdated;
        faction.constructor.onStructureConstructed += OnStructureConstructed;
        faction.onElementRemoved += OnElementRemoved;

        var unitRenderer = UnitRenderer.Find();

        var structures = faction.constructor.structures;
        structuresMask = new bool[structures.Length];

        for(int i=0; i<buildingsButtons.Count; i++)
        {
            var button = buildingsButtons[i];
            
            // Buttons past the end of the structures array are left untouched.
            if ( i < structures.Length )
            {
                var structure = structures[i];
                var view = (UIStructureButtonView)button.view;

                if ( faction.constructor.CheckStructureAvailability( i ) )
                {
                    structuresMask[i] = true;

                    view.Init( structure.title, structure.price );

                    if ( unitRenderer != null )
                    {
                        unitRenderer.RenderStructure( structure.name, view.icon );
                    }
                }
                else
                {
                    view.SetUnavailable( true );
                    button.disable = true;
                }
            }
        }
    }
    //-------------------------------------------------------------------------------------------------
    public override void ViewDidAppear()
    {
        UpdateInfromation();
    }

    //-------------------------------------------------------------------------------------------------
    private void OnStructureConstructed( UnitConstructor constructor, Structure structure )
    {
        if ( show )
            UpdateInfromation();
    }
    //-------------------------------------------------------------------------------------------------
    private void OnElementRemoved( Faction faction, Target element )
    {
        // Only structure removals trigger a refresh, because the requirement and singleton checks
        // read the faction's structures.
        if ( show && element as Structure != null )
            UpdateInfromation();
    }
    //-------------------------------------------------------------------------------------------------
    private void OnFactionResourcesUpdated( Faction faction, int resources )
    {
        if ( show )
            UpdateInfromation();
    }
    //-------------------------------------------------------------------------------------------------
    public void UpdateInfromation()
    {
        var structures = faction.constructor.structures;

        for( int i = 0; i < buildingsButtons.Count; i++ )
        {
            UIButton button = buildingsButtons[i];

            if ( i < structures.Length && structuresMask[i] )
            {
                Structure structure = structures[i];

                // For a singleton structure the view gets 1 when CheckStructure finds the faction
                // already has it, otherwise 0.
                if ( structure.singleton == true )
                {
                    button.view.SetParams( faction.CheckStructure(structure) ? 1 : 0 );
                }

                // With requirements met, the button is enabled only if the faction can pay the
                // price; with requirements unmet it is always disabled and the view receives true
                // instead of false.
                if ( faction.CheckAvailability( structure.requiredStructrures ) == true )
                {                    
                    button.disable = !faction.TestPayment( structure.price );
                    button.view.SetParams( false );
                }
                else
                {
                    button.disable = true;
                    button.view.SetParams( true );
                }
            }
        }
    }
}
