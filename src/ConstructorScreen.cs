/*
 * Unit design screen: the player picks a platform and a weapon, and the screen shows the resulting
 * unit's stats, price and required structures. It enables the construct button only when the unit
 * can be ordered. Every refresh goes through UpdateUnitInfo with a nested level, so each faction
 * event redoes only the part it affects. Resource and supply changes recheck affordability, a new
 * structure also recomputes the unit parameters, and selection changes or appearing redo
 * everything. Init must run before the screen is shown, since every refresh reads the bound
 * faction.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ConstructorScreen : UIScreen
{
    private const string NOT_ENOUGH_MINERALS = "Not enough minerals";
    private const string NOT_ENOUGH_SUPPLY = "Not enough supply";
    private const string UNIT_CAPACITY_REACHED = "Unit capacity reached";
    private const string QUEUE_IS_FULL = "Queue is full";

    /// <summary>
    /// Levels nest: each higher level also runs every step of the lower ones.
    /// </summary>
    private const int RESOURCES_LEVEL = 0;
    private const int STRUCTURES_LEVEL = 1;
    private const int COMPONENT_LEVEL = 2;

    /// <summary>
    /// Speed is multiplied by this before rounding, so a speed of 1.26 is displayed as 13.
    /// </summary>
    private const float SPEED_PARAM_RATIO = 10f;

    public UIButton closeButton;
    public UIButton constructButton;
    public List<UITabButton> weaponButtons;
    public List<UITabButton> platformButtons;
    public UnitParamsView unitParamsView;
    public RequiredMessage requiredMessage;
    public UIDynamicMessage informationMessage;
    public RenderTexture unitIconTexture;

    public Color defaultColor = Color.white;
    public Color notEnoughMoneyColor = Color.red;

    private UnitRenderer unitRenderer;

    public UnitConstructor.UnitParams unitParams    { get; private set; }
    public int selectedWeaponIndex                  { get; private set; }
    public int selectedPlatformIndex                { get; private set; }

    private Faction faction;

    public event Action<ConstructorScreen, UnitConstructor.UnitParams> onConstructClicked;

    void Start()
    {
        closeButton.onClicked += ( button ) => { Close(); };
        constructButton.onClicked += ( button ) => {
            if ( onConstructClicked != null )
                onConstructClicked( this, unitParams );
        };

        for( int i = 0; i < weaponButtons.Count; i++ )
        {
            weaponButtons[i].onClicked += OnWeaponButtonClicked;
        }

        for( int i = 0; i < platformButtons.Count; i++ )
        {
            platformButtons[i].onClicked += OnPlatformButtonClicked;
        }
    }

    //-------------------------------------------------------------------------------------------------
    public void Init( Faction faction )
    {
        this.faction = faction;

        faction.constructor.onStructureConstructed += OnStructureConstructed;
        faction.onResourcesUpdated += OnResourcesUpdated;
        faction.onSupplyUpdated += OnSupplyUpdated;

        // Button availability is fixed here; buttons past the end of the weapons or platforms
        // arrays are always disabled.
        for( int i = 0; i < weaponButtons.Count; i++ )
        {
            if ( i < faction.constructor.weapons.Length )
            {
                weaponButtons[i].disable = !faction.constructor.CheckWeaponAvailability(i);
            }
            else
            {
                weaponButtons[i].disable = true;
            }
        }

        for( int i = 0; i < platformButtons.Count; i++ )
        {
            if ( i < faction.constructor.platforms.Length )
            {
                platformButtons[i].disable = !faction.constructor.CheckPlatformAvailability(i);
            }
            else
            {
                platformButtons[i].disable = true;
            }
        }

        unitRenderer = UnitRenderer.Find();
    }
    //-------------------------------------------------------------------------------------------------
    private void OnSupplyUpdated( Faction faction )
    {
        if ( show )
            UpdateUnitInfo( RESOURCES_LEVEL );
    }
    //-------------------------------------------------------------------------------------------------
    private void OnResourcesUpdated( Faction faction, int resources )
    {
        if ( show )
            UpdateUnitInfo( RESOURCES_LEVEL );
    }
    //-------------------------------------------------------------------------------------------------
    private void OnStructureConstructed( UnitConstructor constructor, Structure structure )
    {
        if ( show )
            UpdateUnitInfo( STRUCTURES_LEVEL );
    }

    //-------------------------------------------------------------------------------------------------
    void OnPlatformButtonClicked( UITabButton button )
    {
        // Both selection indices start at 0, so before any click the first platform and the first
        // weapon are shown.
        selectedPlatformIndex = platformButtons.IndexOf(button);
        UpdateUnitInfo( COMPONENT_LEVEL );
    }
    //-------------------------------------------------------------------------------------------------
    void OnWeaponButtonClicked( UITabButton button )
    {
        selectedWeaponIndex = weaponButtons.IndexOf(button);
        UpdateUnitInfo( COMPONENT_LEVEL );
    }
    //-------------------------------------------------------------------------------------------------
    public override void ViewDidAppear()
    {
        UpdateUnitInfo( COMPONENT_LEVEL );
    }
    //-------------------------------------------------------------------------------------------------
    private void UpdateUnitInfo( int updateLevel = RESOURCES_LEVEL )
    {
        // Levels 1 and 2 rebuild unitParams from the current selection; level 0 reuses the last
        // result, so it relies on an earlier call at a higher level.
        if ( updateLevel >= STRUCTURES_LEVEL )
        {
            unitParams = faction.constructor.GetUnitParams( selectedPlatformIndex, selectedWeaponIndex );

            // Structures still missing are listed by title; when none are missing the message is
            // hidden.
            if ( unitParams.requiredStructure.Count > 0 )
            {
                var titles = new string[unitParams.requiredStructure.Count];
                for(int i=0; i < unitParams.requiredStructure.Count; i++)
                {
                    titles[i] = unitParams.requiredStructure[i].title;
                }
                requiredMessage.AddElements(  titles );
            }
            else
            {
                requiredMessage.Hide();
            }

            if ( updateLevel >= COMPONENT_LEVEL )
            {
                for( int i = 0; i < weaponButtons.Count; i++ )
                {
                    weaponButtons[i].selected = (i == selectedWeaponIndex);
                }
                for( int i = 0; i < platformButtons.Count; i++ )
                {
                    platformButtons[i].selected = (i == selectedPlatformIndex);
                }

                if ( unitRenderer != null )
                {
                    unitRenderer.RenderUnit( selectedPlatformIndex, selectedWeaponIndex, unitIconTexture );
                }

                // Damage, health and construct time are rounded to whole numbers for display, and
                // health fills the armor slot of the view.
                unitParamsView.SetParams( Mathf.RoundToInt( unitParams.damage ), unitParams.weaponType,
                                          Mathf.RoundToInt(unitParams.health), 
                                          Mathf.RoundToInt(unitParams.speed * SPEED_PARAM_RATIO),
                                          unitParams.supply, Mathf.RoundToInt(unitParams.constructTime) );          

                // The price is prefixed with a dollar sign, so 150 shows as "$150".
                constructButton.view.SetParams( string.Format("${0}", unitParams.price) );
            }
        }

        // Checks run in order: missing structures, then a full order queue, then supply, then
        // price. The first failing check decides the message, and only passing all of them enables
        // the button.
        if ( unitParams.requiredStructure.Count > 0 )
        {
            informationMessage.Hide();
            constructButton.view.SetParams( defaultColor );
            constructButton.disable = true;
        }
        else if ( faction.orderController.isReadyForOrder )
        {
            if ( unitParams.supply > faction.availableSupply )
            {
                // When the supply limit already equals the maximum supply, the capacity message is
                // shown; below that, the shortfall is reported as not enough supply.
                informationMessage.Show( faction.supplyLimit == faction.maxSupply ? UNIT_CAPACITY_REACHED : NOT_ENOUGH_SUPPLY );

                constructButton.view.SetParams( defaultColor );
                constructButton.disable = true;
            }
            else if ( faction.TestPayment( unitParams.price ) )
            {
                informationMessage.Hide();

                constructButton.view.SetParams( defaultColor );
                constructButton.disable = false;
            }
            else
            {
                informationMessage.Show( NOT_ENOUGH_MINERALS );

                // Only the unaffordable case tints the button with notEnoughMoneyColor; every
                // other branch resets it to defaultColor.
                constructButton.view.SetParams( notEnoughMoneyColor );
                constructButton.disable = true;
            }
        }
        else
        {
            informationMessage.Show( QUEUE_IS_FULL );

            constructButton.view.SetParams( defaultColor );
            constructButton.disable = true;
        }
    }
}
