/*
 * Connects player input and game events to the faction being played. Init subscribes handlers to
 * the scenario, faction, order controller, HUD screens, element controller, minimap, control
 * points, notification system and unit selection. It also creates the rally point and cursor that
 * later handlers share. Element events are dispatched by casting the element to RallyPoint, Unit,
 * Platform, Structure or Target in a fixed order, and the first match wins. Purchases proceed only
 * when faction.Payment returns true, while cancellations and removals call Refund. SetSpectator
 * wires only completion, camera, minimap and menu events.
 */
using UnityEngine;

public class PlayerContoller : MonoBehaviour {

	/// <summary>
	/// Structure index passed to CheckStructureAvailability in Init; when that structure is not
	/// available the upgrades button is disabled.
	/// </summary>
	const int ARMORY_INDEX = 3;

	/// <summary>
	/// Seconds passed to SetGameTheme when the notification system reports a cleared area.
	/// </summary>
	const float BATTLE_THEME_DELAY = 10.0f;

	public DynamicCamera dynamicCamera;

	public RallyPoint rallyPointPrefab;

	public PlayerCursor playerCursorPrefab;

	public NotificationSystem notificationSystem;

	public UnitSupportController unitSupportController;

    public UnitSelection unitSelection;

	private UnitRenderer unitRenderer;

	private RallyPoint rallyPoint;

    private PlayerCursor playerCursor;

    private Scenario scenario;

	private Map map;

	private SoundManager soundManager;

	public HUD hud { get; private set; }

	public Faction faction { get; private set; }

    /// <summary>
    /// Seconds between the final screen or abort message and the scheduled ShowStatictics call.
    /// </summary>
    const float STATISTICS_DELAY = 2f;

    #region setup

	/// <summary>
	/// Cached result of Find; the scene search runs only while this is null, so later calls return
	/// the same instance.
	/// </summary>
	static PlayerContoller controllerReference;

	public static PlayerContoller Find () {
		if (controllerReference == null) {
			controllerReference = FindObjectOfType<PlayerContoller> ();
		}
		return controllerReference;
	}

	/// <summary>
	/// Spectator setup subscribes only to completion, minimap and menu events, and starts the
	/// battle theme. The cursor, rally point, selection, resource bar and element handlers are not
	/// set up here.
	/// </summary>
	public void SetSpectator (Scenario scenario, ControlPoint controlPoint, Faction faction) {
		this.scenario = scenario;
		this.faction = faction;
		
		scenario.onScenarioCompleted += OnScenarioCompleted;

        hud = UIController.Find<HUD>();

        // The camera starts at the control point position and is tied to the HUD element
        // controller.
        dynamicCamera.Init(hud.elementController, controlPoint.position);

		hud.miniMapController.onMiniMapTouch += OnMiniMapTouch;	
		hud.miniMapController.onMiniMapMove += OnMiniMapMove;	

		hud.onMenuButtonClicked += OnMenuButtonClicked;
		hud.menuScreen.onResumeClicked += OnResumeClicked;
		hud.menuScreen.onQuitClicked += OnQuitClicked;

		hud.ShowAsSpectator ();

		map = Map.Find ();

		soundManager = SoundManager.Find ();
		soundManager.SetBattleTheme ();
	}

	/// <summary>
	/// Full player setup, to be run before any handler fires, because the handlers read the
	/// scenario, faction, hud, rallyPoint, playerCursor and soundManager assigned here. Since every
	/// subscription uses +=, a second call would register each handler twice.
	/// </summary>
	public void Init (Scenario scenario, ControlPoint controlPoint, Faction faction) {
		this.scenario = scenario;
		this.faction = faction;
		
		scenario.onScenarioCompleted += OnScenarioCompleted;
		scenario.onScenarioStarted += OnScenarioStarted;
		scenario.onScenarioPaused += OnScenarioPaused;
		scenario.onScenarioAborted += OnScenarioAborted;

		faction.onResourcesUpdated += OnFactionResourcesUpdated;
		faction.onSupplyUpdated += OnFactionSupplyUpdated;

		faction.orderController.onOrderCompleted += OnUnitOrderCompleted;

		faction.orderController.onOrderCanceled += OnOrderCanceled;

		hud = UIController.Find<HUD>();
        hud.SetColor(faction.color);
	
        dynamicCamera.Init(hud.elementController, controlPoint.position);
	
		// Seeds the bar with the current values. Later changes arrive through
		// OnFactionSupplyUpdated and OnFactionResourcesUpdated, which passes true where this
		// passes false.
		hud.resourcesBar.SetSupply (faction.supply, faction.supplyLimit);
		hud.resourcesBar.SetResources(faction.resources, false);

		hud.orderBar.Init (faction.orderController);

		hud.elementController.onTap += OnTap;
		hud.elementController.onElementTap += OnElementTap;
		hud.elementController.onElementDoubleTap += OnElementDoubleTap;
		hud.elementController.onElementTouch += OnElementTouch;
        hud.elementController.onElementMoved += OnElementMoved;
        hud.elementController.onElementSwipe += OnElementSwipe;
        hud.elementController.onElementAssist += OnElementAssist;
		hud.elementController.onElementSelectionCancel += OnElementSelectionCancel;
		hud.elementController.onSelectionCancel += OnElementsSelectionCancel;

		hud.buildingScreen.onBuildingButtonClicked += OnBuildingButtonClicked;
		hud.buildingScreen.onClosed += OnbuildingScreenClosed;

		hud.constructorScreen.onConstructClicked += OnConstructUnitClicked;

		hud.structureScreen.onClosed += OnStructureScreenClosed;
		hud.structureScreen.onRepairClicked += OnStructureRepairClicked;
		hud.structureScreen.onRemoveClicked += OnStructureRemoveClicked;

		hud.menuScreen.onResumeClicked += OnResumeClicked;
		hud.menuScreen.onQuitClicked += OnQuitClicked;
		hud.menuScreen.onSoundClicked += OnSoundClicked;

		hud.upgradesScreen.Init (faction);

		hud.upgradesScreen.onUpgradeButtonClicked += OnUpgradeButtonClicked;

		hud.miniMapController.onMiniMapTouch += OnMiniMapTouch;	
		hud.miniMapController.onMiniMapMove += OnMiniMapMove;	

		hud.onConstructorButtonClicked += OnConstructorButtonClicked;
		hud.onRallyPointButtonClicked += OnRallyPointButtonClicked;
		hud.onUpgradesButtonClicked += OnUpgradesButtonClicked;
		hud.onMenuButtonClicked += OnMenuButtonClicked;
		hud.onSelectionButtonClicked += OnSelectionButtonClicked;

		// The upgrades button stays disabled when the faction cannot build the structure at
		// ARMORY_INDEX.
		hud.disableUpgradesButton = !faction.constructor.CheckStructureAvailability(ARMORY_INDEX);

        unitRenderer = UnitRenderer.Find();
		// unitRenderer may be absent; the selection button then gets no icon.
		if (unitRenderer != null) {
			unitRenderer.SetColorScheme (faction.colorSchemeId);
		}
        hud.Init(faction);

        // Both objects are created from prefabs: the rally point at the control point's rally
        // position with the faction colour scheme, and the cursor at the control point itself.
        rallyPoint = rallyPointPrefab.Instantiate (controlPoint.rallyPoint.position, faction.colorSchemeId);
        playerCursor = playerCursorPrefab.Instantiate (controlPoint.position);

        map = Map.Find ();

        // Every control point on the map is watched, so OnControlPointFactionSet can react when
        // this faction takes one.
        for (int i = 0; i < map.controlPoints.Length; i ++) {
            map.controlPoints [i].onFactionSet += OnControlPointFactionSet;
        }

		notificationSystem.Init (this, faction);
		notificationSystem.onEnemyDetected += OnEnemyDetected;

		notificationSystem.onAreaCleaned += OnAreaCleaned;

		notificationSystem.onNotificationMessage += OnNotificationMessage;

        unitSelection.Init(faction);
		unitSelection.onSelectionEmpty += OnSelectionEmpty;
        unitSelection.onUnitsListUpdated += OnSelectionUnitsListUpdated;

        // Sets the button state for units that exist before any selection list update arrives.
        UpdateSelectionButton ();

        unitSupportController.Init (faction);

		soundManager = SoundManager.Find ();
		soundManager.SetGameTheme ();

		Game.InitAudioListaner ();
		// The menu's sound toggle starts out matching the stored Game.sound value.
		hud.menuScreen.SetSoundMode (Game.sound);
	}

	#endregion

	#region selection

	/// <summary>
	/// SelectAllUnits returns how many units were selected; the group sound plays only when that
	/// count is above zero.
	/// </summary>
	void OnSelectionButtonClicked (HUD hud) {
		if (unitSelection.SelectAllUnits () > 0) {
			soundManager.PlaySound (SoundManager.Sound.GroupSelection);	
		}
	}

	void OnSelectionUnitsListUpdated (UnitSelection selection) {
		UpdateSelectionButton ();
	}

	/// <summary>
	/// Clear runs only on a non-empty selection, so cancelling with nothing selected does nothing.
	/// </summary>
	void OnElementsSelectionCancel (InteractiveElementController controller) {
		if (unitSelection.selectedUnitsCount > 0) {
			unitSelection.Clear ();
		}
	}

	/// <summary>
	/// Flips the global sound flag and mirrors the new value in the menu, so true becomes false and
	/// false becomes true.
	/// </summary>
	void OnSoundClicked (PauseMenuScreen screen) {
		bool sound = !Game.sound;
		Game.sound = sound;
		hud.menuScreen.SetSoundMode (sound);
	}

	/// <summary>
	/// Clears the cursor only while it tracks an element, such as a drag line. A point marker
	/// animation, which has no element, keeps playing.
	/// </summary>
	void OnSelectionEmpty (UnitSelection unitSelection) {
		if (playerCursor.element != null) {
			playerCursor.Clear ();
		}
	}

	#endregion

	#region notification system event hanlers

	/// <summary>
	/// Notifications are switched on only once the scenario has started, not during Init.
	/// </summary>
	void OnScenarioStarted (Scenario scenario) {
		notificationSystem.ActivateNotification (true);
	}

	/// <summary>
	/// Raised by every control point; the beacon sound plays at the point only when the new owner
	/// is this player's faction.
	/// </summary>
	void OnControlPointFactionSet (ControlPoint controlPoint, Faction faction) {
		if (this.faction == faction) {
			soundManager.PlaySound (SoundManager.Sound.BeaconActivation, controlPoint.position);	
		}
	}

	void OnNotificationMessage (NotificationSystem notificationSystem, string message) {
		hud.notificationBar.ShowNotification (message);

		soundManager.PlaySound (SoundManager.Sound.Notification);
	}

	void OnAreaCleaned (NotificationSystem notificationSystem) {
		soundManager.SetGameTheme (BATTLE_THEME_DELAY);
	}

	/// <summary>
	/// The battle theme is set on every detection; the alert sound plays only when the notification
	/// flag is true.
	/// </summary>
	void OnEnemyDetected (NotificationSystem notificationSystem, bool notification) {
		soundManager.SetBattleTheme ();

		if (notification) {
			soundManager.PlaySound (SoundManager.Sound.Alert);
		}
	}

	#endregion

	#region upgrades event handlers

	void OnUpgradesButtonClicked (HUD hud) {
		hud.upgradesScreen.Show ();
	}

	/// <summary>
	/// Toggles an upgrade. One in progress is cancelled and its full price refunded. One neither
	/// started nor completed starts only if Payment succeeds. A completed upgrade, or one the
	/// faction cannot pay for, leaves everything unchanged.
	/// </summary>
	void OnUpgradeButtonClicked (UpgradesScreen screen, int upgradeIndex) {
		UpgradesController.Upgrade upgrade = faction.upgradesController.GetUpgradeByIndex (upgradeIndex);

		if (upgrade.inProgress) {
			// cancel upgrade and refund
			upgrade.Cancel ();
			faction.Refund (upgrade.price);
		} else if (!upgrade.completed && faction.Payment (upgrade.price)) {
			// start upgrade
			faction.upgradesController.StartUpgrade (upgrade);

			soundManager.PlaySound (SoundManager.Sound.StartResearch);
		}
	}

	#endregion

	#region scenario event handlers

	/// <summary>
	/// Quitting from the pause menu counts as this faction surrendering, and the pause is lifted
	/// before the surrender.
	/// </summary>
	void OnQuitClicked (PauseMenuScreen screen) {
		Game.SetPause (false);
		scenario.Surrender (faction);
	}

	/// <summary>
	/// Victory is shown when the winner is this faction or an ally; a null winning faction falls
	/// through to the loss screen.
	/// </summary>
	void OnScenarioCompleted (Scenario scenario, Faction faction) {
		if (faction != null && (this.faction == faction || this.faction.IsAlly(faction))) {
			hud.finalScreen.ShowComplete (true);
		} else {
			hud.finalScreen.ShowComplete (false);
		}	

        soundManager.SetMenuTheme();

		// Invoke finds the method by its string name, so this must match ShowStatictics exactly;
		// renaming one without the other stops the statistics from appearing.
		Invoke ("ShowStatictics", STATISTICS_DELAY);
	}

	void OnScenarioPaused (Scenario scenario, bool pause) {
		Game.SetPause (pause);
	}

	/// <summary>
	/// The pause is lifted if active so the message and the delayed statistics follow; the flow
	/// then matches OnScenarioCompleted.
	/// </summary>
	void OnScenarioAborted (Scenario scenario, string message) {
		if (Game.paused) {
			Game.SetPause (false);
		}

		hud.finalScreen.ShowMessage (message);

		soundManager.SetMenuTheme();
		Invoke ("ShowStatictics", STATISTICS_DELAY);
	}

	/// <summary>
	/// The game is unpaused only in a pauseable scenario, but the screen closes and the pause theme
	/// ends either way.
	/// </summary>
	void OnResumeClicked (PauseMenuScreen screen) {
		if (scenario.pauseable) {
			Game.SetPause (false);
		}

		screen.Close ();

		soundManager.SetPauseTheme (false);
	}

	/// <summary>
	/// Non-pauseable scenarios keep running while the menu is open; the menu and the pause theme
	/// still appear.
	/// </summary>
	void OnMenuButtonClicked (HUD hud) {
		if (scenario.pauseable) {
			Game.SetPause (true);
		}
		hud.menuScreen.Show ();

		soundManager.SetPauseTheme (true);
	}

	#endregion

	#region rally point button handlers

	/// <summary>
	/// Moves the rally point to the camera position. SetPosition may keep the old spot if no
	/// navmesh point is found, yet the sound plays in both cases.
	/// </summary>
	void OnRallyPointButtonClicked (HUD hud) {
		rallyPoint.SetPosition (dynamicCamera.position);
		soundManager.PlaySound (SoundManager.Sound.RallyPoint);
	}

	/// <summary>
	/// A cancelled queued order returns its price, matching the Payment taken in
	/// OnConstructUnitClicked.
	/// </summary>
	void OnOrderCanceled (UnitOrdersController controller, UnitOrder order) {
		faction.Refund (order.price);
	}

	#endregion

	#region mini map handlers

	/// <summary>
	/// Minimap coordinates are converted to a world point before the camera moves there.
	/// </summary>
	void OnMiniMapTouch (UIMiniMapController controller, Vector2 point) {
		dynamicCamera.MoveTo (map.miniMap.GetWorldPoint (point), true);
	}

	/// <summary>
	/// The camera follows the dragged position, point plus delta, converted to world space.
	/// </summary>
	void OnMiniMapMove (UIMiniMapController controller, Vector2 point, Vector2 delta) {
		dynamicCamera.MoveTo (map.miniMap.GetWorldPoint (point + delta), true);
	}

	#endregion

	#region structure screen handlers

	/// <summary>
	/// The structure is read before the screen closes, and Destroy runs last, so its refund price
	/// and position are read while it still exists.
	/// </summary>
	void OnStructureRemoveClicked (StructureScreen screen) {
		Structure structure = screen.structure;
		screen.Close ();
		faction.Refund (structure.refundPrice);
		soundManager.PlaySound (SoundManager.Sound.RemoveStructure, structure.position);
		structure.Destroy ();
	}

	void OnStructureRepairClicked (StructureScreen screen) {
		screen.structure.Repair ();
		screen.Close ();
	}

	/// <summary>
	/// Deselects the structure the screen was showing, whichever way the screen was closed.
	/// </summary>
	void OnStructureScreenClosed (UIScreen screen) {
		hud.structureScreen.structure.SetSelect (false);
	}

	#endregion

	#region faction event handlers

	/// <summary>
	/// When a queued order finishes, the unit is built at the factory spawn point from the order's
	/// platform and weapon indices. It is then sent to a random point around the rally point. The
	/// price was already paid when the order was queued.
	/// </summary>
	void OnUnitOrderCompleted (UnitOrdersController controller, UnitOrder order) {
        Transform spawnPoint = order.factory.spawnPoint;
        Unit unit = faction.constructor.ConstructUnit (spawnPoint.position, spawnPoint.rotation, order.platformIndex, order.weaponIndex);
        unit.MoveTo (rallyPoint.GetDestinationPoint (unit));
	}

	/// <summary>
	/// Redraws supply against the limit each time the faction reports a supply change.
	/// </summary>
	void OnFactionSupplyUpdated (Faction faction) {
		hud.resourcesBar.SetSupply (faction.totalSupply, faction.supplyLimit);
	}

	#endregion

	#region constructor screen event handlers

	void OnConstructorButtonClicked (HUD hud) {
		hud.constructorScreen.Show ();
	}

	#endregion

	#region building screen event handlers

	/// <summary>
	/// The screen closes before payment, so it closes even when the faction cannot afford the
	/// structure. Construction on the screen's platform happens only after Payment succeeds.
	/// </summary>
	void OnBuildingButtonClicked (BuildingScreen buildingScreen, int index) {
		buildingScreen.Close ();
		if (faction.Payment (faction.constructor.GetStructurePrice (index))) {
			faction.constructor.ConstructStructure (buildingScreen.platform, index, false);
		}
	}

	/// <summary>
	/// Deselects the platform only when the screen holds one.
	/// </summary>
	void OnbuildingScreenClosed (UIScreen screen) {
        if (hud.buildingScreen.platform != null) {
		    hud.buildingScreen.platform.SetSelect (false);
        }
	}

	/// <summary>
	/// Queues the unit only after Payment succeeds; OnOrderCanceled refunds it if the order is
	/// cancelled.
	/// </summary>
	void OnConstructUnitClicked (ConstructorScreen constructorScreen, UnitConstructor.UnitParams unitParams) {
		if (faction.Payment(unitParams.price)) {
			faction.orderController.AddNewOrder (unitParams);
		}
	}

	void OnFactionResourcesUpdated (Faction faction, int resources) {
		hud.resourcesBar.SetResources (resources, true);
	}

	#endregion

	#region element controller events handlers

    /// <summary>
    /// While dragging, the cursor draws a line from the element to the point. Only living units of
    /// this faction get a line. Any unit returns early, so it never reaches the rally point check.
    /// </summary>
    void OnElementMoved (InteractiveElement element, Vector3 point) {
	    Unit unit = element as Unit;
        if (unit != null) {
			if (unit.alive && unit.faction == faction) {
            	playerCursor.SetLine (unit, point);
			}
			return;
        }

		RallyPoint rallyPoint = element as RallyPoint;
        if (rallyPoint != null) {
            playerCursor.SetLine (rallyPoint, point);
			return;
        }
    }

    /// <summary>
    /// Releasing a swipe from an own unit moves the whole selection, not just that unit. Releasing
    /// from the rally point moves it, clears the cursor and deselects it.
    /// </summary>
    void OnElementSwipe (InteractiveElement element, Vector3 point) {
        Unit unit = element as Unit;
        if (unit != null) {
            if (unit.faction == faction) {
                MoveUnitsTo (point);
            }
            return;
        }

        RallyPoint rallyPoint = element as RallyPoint;
        if (rallyPoint != null) {
            rallyPoint.SetPosition (point);
			playerCursor.Clear ();
			rallyPoint.SetSelect (false);

			soundManager.PlaySound (SoundManager.Sound.RallyPoint);
            return;
        }       
    }

    /// <summary>
    /// Dragging onto another element attacks it if it is an enemy Target. Otherwise the selection
    /// moves to the target's edge on the unit's side, target.position plus the unit direction times
    /// bound: a target at (0,0,0) with bound 2 and a unit at (10,0,0) give (2,0,0).
    /// </summary>
    void OnElementAssist (InteractiveElement element, InteractiveElement target) {
		Unit unit = element as Unit;
        if (unit != null) {
            playerCursor.Clear ();
            if (unit.faction == faction) {
                Target actualTarget = target as Target;
                if (actualTarget != null && faction.IsEnemy(actualTarget)) {
                    AttackTarget (actualTarget);
                } else {
                    MoveUnitsTo (target.position + (unit.position - target.position).normalized * target.bound, false);
                }
            }
            return;
        }

        RallyPoint rallyPoint = element as RallyPoint;
        if (rallyPoint != null) {
            playerCursor.Clear ();
			rallyPoint.SetSelect (false);
            return;
        }       
    }

	/// <summary>
	/// A tap on open ground moves the current selection there with the point marker shown.
	/// </summary>
	void OnTap (Vector3 point) {
		MoveUnitsTo (point);
	}

    /// <summary>
    /// Double-tapping an enemy attacks it and keeps the selection. Anything else clears the cursor
    /// and selection, and an own unit then selects its group. The group sound plays only when more
    /// than one unit ends up selected.
    /// </summary>
    void OnElementDoubleTap (InteractiveElement element) {
        Target target = element as Target;
        if (target != null && faction.IsEnemy(target)) {
            AttackTarget (target);
            return;
        }
        
        playerCursor.Clear ();
        unitSelection.Clear ();
        Unit unit = element as Unit;
        if (unit != null && unit.faction == faction) {
            unitSelection.SelectUnitsGroup (unit);
			if (unitSelection.selectedUnitsCount > 1) {
				soundManager.PlaySound (SoundManager.Sound.GroupSelection);
			}
        }
    }

    /// <summary>
    /// Checks run in order: rally point, own unit, own platform, own structure. A platform that
    /// holds a structure highlights the structure instead, and anything else is ignored.
    /// </summary>
    void OnElementTouch (InteractiveElement element) {
		// rally point
		RallyPoint rallyPoint = element as RallyPoint;
		if (rallyPoint != null) {
			unitSelection.Clear ();
			rallyPoint.SetSelect (true);

			soundManager.PlaySound (SoundManager.Sound.Select);
			return;
		}

		// unit click
		Unit unit = element as Unit;
		if (unit != null && unit.faction == faction) {
			unitSelection.SelectUnit (unit);

			soundManager.PlaySound (SoundManager.Sound.Select);
			return;
		}

		// platform
		Platform platform = element as Platform;
		if (platform != null && platform.faction == faction) {
			if (platform.structure == null) {
				platform.SetSelect (true);
			} else {
				platform.structure.SetSelect (true);
			}
			soundManager.PlaySound (SoundManager.Sound.Select);
			return;
		}

		// structure
		Structure structure = element as Structure;
		if (structure != null && structure.faction == faction) {
			structure.SetSelect (true);
			soundManager.PlaySound (SoundManager.Sound.Select);
			return;
		}
    }

    void OnElementTap (InteractiveElement element) {
		// деактивируем текущьий курсор
		playerCursor.Clear ();

		// platform click
		Platform platform = element as Platform;
		// Platforms of any faction reach SelectPlatform, which ignores those not owned by this
		// faction.
		if (platform != null) {
            SelectPlatform (platform);
			return;
		}

		// enemy type selection
		Target target = element as Target;
		// Enemy targets go to AttackTarget, which does nothing when no units are selected.
		if (target != null && faction.IsEnemy (target)) {
			AttackTarget (target);
			return;
		}

		// structure click
		Structure structure = element as Structure;
		if (structure != null) {
			if (structure.faction == faction) {
				SelectStructure (structure);
			}
			return;
		}

		// rally point
		RallyPoint rallyPoint = element as RallyPoint;
		if (rallyPoint != null) {
			rallyPoint.SetSelect (false);
			return;
		}
    }

	/// <summary>
	/// Enemy targets leave everything unchanged. A unit of any faction clears the cursor, and the
	/// rally point is deselected and clears it. An own structure, or the structure on an own
	/// platform, is deselected.
	/// </summary>
	void OnElementSelectionCancel (InteractiveElement element) {
		// enemy
		Target target = element as Target;
		if (target != null && faction.IsEnemy (target.faction)) {
			return;
		}

		// unit
		Unit unit = element as Unit;
		if (unit != null) {
			playerCursor.Clear ();
			return;
		}

		// rally point
		RallyPoint rallyPoint = element as RallyPoint;
		if (rallyPoint != null) {
			rallyPoint.SetSelect (false);
			playerCursor.Clear ();
			return;
		}

		// structure
		Structure structure = element as Structure;
		if (structure != null && structure.faction == faction) {
			structure.SetSelect (false);
			return;
		}

		// platform
		Platform platform = element as Platform;
		if (platform != null && platform.faction == faction) {
			if (platform.structure != null) {
				platform.structure.SetSelect (false);
			} else {
				platform.SetSelect (false);
			}
			return;
		}
	}

	#endregion

	#region selection button

	/// <summary>
	/// The button is enabled only while at least one unit exists. It shows the unit count and, when
	/// a renderer exists, an icon rendered from the average unit's platform and weapon component
	/// indices. It expects the button view to be a UISelectionButtonView.
	/// </summary>
	void UpdateSelectionButton () {
        if (unitSelection.unitsCount > 0) {
            UISelectionButtonView selectionButtonView = hud.selectionButton.view as UISelectionButtonView;
            selectionButtonView.SetParams (unitSelection.unitsCount);
            Unit avarageUnit = unitSelection.GetAverageUnit ();
            if (unitRenderer != null)
                unitRenderer.RenderUnit (avarageUnit.platform.componentIndex, avarageUnit.weapon.componentIndex, selectionButtonView.icon);
            hud.disableSelectionButton = false;
        } else {
            hud.disableSelectionButton = true;
        }
    }

	#endregion

	#region statistics

	/// <summary>
	/// Pauses the game and lists every scenario faction; the Done button quits the scenario.
	/// </summary>
	void ShowStatictics () {
		Game.SetPause (true);

		hud.statisticsScreen.onDoneButtonClicked += (screen) => {
			scenario.Quit ();
		};

		hud.statisticsScreen.Show (scenario.factions);
	}

	#endregion

	#region selection

    /// <summary>
    /// Only own platforms react, and both paths clear the unit selection. An empty platform opens
    /// the building screen, and an occupied one goes to SelectStructure.
    /// </summary>
    void SelectPlatform (Platform platform) {
        if (platform.faction == faction) {
            unitSelection.Clear ();
            if (platform.structure == null) {
                hud.buildingScreen.Show (platform);
            } else {
                SelectStructure (platform.structure);
            }
        }
    }

    void SelectStructure (Structure structure) {
        if (structure.faction == faction) {
            unitSelection.Clear ();

            hud.structureScreen.Show (structure);
        }
    }

	/// <summary>
	/// Snaps the point to the navmesh and orders the selection there, then either shows the
	/// animated point marker or clears the cursor. With an empty selection nothing happens, not
	/// even the sound.
	/// </summary>
	void MoveUnitsTo (Vector3 point, bool cursor = true) {
        if (unitSelection.selectedUnitsCount > 0) {

            Vector3 destinationPoint = Map.GetNavMeshPoint (point, -3, 1.0f);

            unitSelection.MoveTo (destinationPoint);

            if (cursor) {
                playerCursor.SetPoint (destinationPoint);
            } else {
                playerCursor.Clear ();
            }

            soundManager.PlaySound (SoundManager.Sound.Pointer);
        }
    }

	/// <summary>
	/// With no units selected there is no marker, no order and no sound.
	/// </summary>
	void AttackTarget (Target target) {
		if (unitSelection.selectedUnitsCount > 0) {
            playerCursor.SetTarget (target);
            unitSelection.Attack (target);
			soundManager.PlaySound (SoundManager.Sound.Attack);
		}
	}

	#endregion
}
