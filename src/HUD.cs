/*
 * In-game heads-up screen that turns clicks on its command buttons, and a released Escape key,
 * into its own events carrying the HUD, so outside code decides what each one does. Start
 * subscribes to the sub-screens' close events so that closing any of them brings the HUD back. The
 * pause menu is the one exception: it restores the spectator variant once ShowAsSpectator has set
 * the flag. Init passes the faction to three sub-screens and then shows the HUD. The disable
 * setters only forward to the matching buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HUD : UIScreen {
	/// <summary>
	/// Passed to Show instead of the default in spectator mode, both from ShowAsSpectator and when
	/// the pause menu closes.
	/// </summary>
	private const string SPECTATOR = "Spectator";
	public InteractiveElementController elementController;
	public BuildingScreen buildingScreen;
	public ConstructorScreen constructorScreen;
	public StructureScreen structureScreen;
	public UpgradesScreen upgradesScreen;
	public PauseMenuScreen menuScreen;
	public StatisticsScreen statisticsScreen;
	public FinalScreen finalScreen;
	public ResourcesBar resourcesBar;
	public OrdersBar orderBar;
	public UINotificationBar notificationBar;
	public UIButton constructorButton;
	public UIButton rallyPointButton;
	public UIButton upgradesButton;
	public UIButton menuButton;
	public UIButton selectionButton;
	public UIMiniMapController miniMapController;
	public Material hudMaterial;
	public event Action<HUD> onConstructorButtonClicked;
	public event Action<HUD> onRallyPointButtonClicked;
	public event Action<HUD> onUpgradesButtonClicked;
	public event Action<HUD> onMenuButtonClicked;
	public event Action<HUD> onSelectionButtonClicked;
	public bool disableUpgradesButton {
		set {
			upgradesButton.disable = value;
		}
	}
	public bool disableConstructorButton {
		set {
			constructorButton.disable = value;
		}
	}
	public bool disableRallyPointButton {
		set {
			rallyPointButton.disable = value;
		}
	}
	public bool disableSelectionButton {
		set {
			selectionButton.disable = value;
		}
	}
	/// <summary>
	/// Set by ShowAsSpectator and never cleared in this class, so every later pause-menu close
	/// shows the spectator variant.
	/// </summary>
	private bool spectator;
	private void Start () {
		buildingScreen.onClosed += (a) => {
			Show();
		};
		constructorScreen.onClosed += (a) => {
			Show();
		};
		structureScreen.onClosed += (a) => {
			Show();
		};
		upgradesScreen.onClosed += (a) => {
			Show();
		};
		// Only the pause menu checks spectator; the other screens always show the default variant
		// when they close.
		menuScreen.onClosed += (a) => {
			if(spectator) {
				Show(SPECTATOR);
			} else {
				Show();
			}
		};
		constructorButton.onClicked += OnConstructorButtonClicked;
		rallyPointButton.onClicked += OnRallyPointButtonClicked;
		menuButton.onClicked += OnMenuButtonClicked;
		upgradesButton.onClicked += OnUpgradesButtonClicked;
		selectionButton.onClicked += OnSelectionButtonClicked;
	}
	
	private void OnSelectionButtonClicked (UIButton button) {
		if(onSelectionButtonClicked != null) {
			onSelectionButtonClicked(this);
		}
	}
	
	private void OnUpgradesButtonClicked (UIButton button) {
        if (onUpgradesButtonClicked != null) {
            onUpgradesButtonClicked(this);
        }
    }
	
	private void OnMenuButtonClicked (UIButton button) {
        if(onMenuButtonClicked != null) {
        	onMenuButtonClicked(this);
        }
    }

    private void OnRallyPointButtonClicked (UIButton button) {
        if (onRallyPointButtonClicked != null) {
            onRallyPointButtonClicked(this);
        }
    }
	
	/// <summary>
	/// Disables four command buttons but leaves menuButton enabled, so a spectator can still open
	/// the pause menu.
	/// </summary>
	public void ShowAsSpectator () {
		spectator = true;
		rallyPointButton.disable = true;
		constructorButton.disable = true;
		upgradesButton.disable = true;
		selectionButton.disable = true;
		Show(SPECTATOR);
	}
	
    public void Init (Faction faction) {
		buildingScreen.Init(faction);
		constructorScreen.Init(faction);
		structureScreen.Init(faction);
		Show();
	}
	
	private void OnConstructorButtonClicked (UIButton button) {
		if(onConstructorButtonClicked != null) {
			onConstructorButtonClicked(this);
		}
	}
	
	public void SetColor (Color color) {
        hudMaterial.color = color;
	}

    /// <summary>
    /// A press while showed sets isFocused and the release fires onMenuButtonClicked, so one press
    /// and release fires once; a release with no earlier press does nothing.
    /// </summary>
    private void Update () {
		if (showed) {
	    	if(Input.GetKeyDown(KeyCode.Escape)) {
	        	isFocused = true;
	        }
	        if(isFocused && Input.GetKeyUp(KeyCode.Escape)) {
	        	isFocused = false;
	        	if(onMenuButtonClicked != null) {
		        	onMenuButtonClicked(this);
		        }
	        }
        }
    }
}
