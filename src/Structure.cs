/*
 * Base for buildings: a state machine that moves a structure from Construction to Default, marks
 * it Repairable when damaged and, on request, sets it to Repairing while it buys back health.
 * Construct must be called first, since it creates the view, links the platform and sets the
 * faction. Forced construction skips the timer and completes immediately. State changes made
 * through SetState are reported via onStateUpdated, and the platform shows the construction
 * animation while the structure is building or repairing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Structure : Target {
	public enum State {
		Default,
		Construction,
		Repairing,
		Repairable
	}
	
	private const int CONSTRUCTION_STAGE = 0;
	private const int DEFAULT_STAGE = 1;

	private const float REPAIR_COOLDOWN = 1f;
	public float refundPriceRate = 0.75f;
	public float repairSpeed = 5f;


	public StructureView viewPrefab;
	public StatusBar statusBarPrefab;

	public StructureAvatar avatar;

	public bool singleton;
	
	public float constructionTime;
	
	public int price;
	public string title;

	public List<Structure> requiredStructrures;
	
	public State state { get; protected set; }
	public Platform platform { get; protected set; }
	
	public Vector3[] constructionVertices { get { return view.constructionVertices; } }
	public override Vector3 pivot { get { return base.pivot + Vector3.up * 0.5f; } }
	
	/// <summary>
	/// The refund scales with remaining health: a price of 200 at half health gives round(0.5 ×
	/// 0.75 × 200) = 75.
	/// </summary>
	public int refundPrice { get { return Mathf.RoundToInt(heathRate * refundPriceRate * price); } }
	
	/// <summary>
	/// Repairing or damaged structures still count as ready; only construction blocks them.
	/// </summary>
	public bool ready { get { return state != State.Construction; } }
	/// <summary>
	/// A timer of 4 out of 10 seconds gives 0.6, and the value is clamped so an overrun reads 1.
	/// </summary>
	public float construtionProgress { get { return Mathf.Clamp01(1f - construtionTimer / constructionTime); } }

	protected StructureView view;
	protected StatusBar statusBar;

	protected float construtionTimer;

	private float repairingBalance;
	private float repairCooldown;

	public event Action<Structure> onConstructionCompleted;
	public event Action<Structure, State> onStateUpdated;

	public void Construct(Platform platform, Faction faction, bool forced = false) {
		SetState(forced ? State.Default : State.Construction);

		construtionTimer					= forced ? 0f : constructionTime;
		
		view 								= viewPrefab.Instantiate(goTransform);
		view.Init(this, faction.ally, faction.colorSchemeId, forced ? DEFAULT_STAGE : CONSTRUCTION_STAGE);

		platform.SetStructure(this);
		platform.SetMode(forced ? Platform.Mode.Default : Platform.Mode.Construction);
		Init(faction);

	    if (faction.player && statusBarPrefab != null) {
	        statusBar = statusBarPrefab.Instantiate (goTransform);
	        statusBar.SetType(forced ? DEFAULT_STAGE : CONSTRUCTION_STAGE);
			statusBar.SetStatus(forced ? heathRate : 0f);
	    }

		if (forced) OnConstructionCompleted();
	}

	public override void SetSelect(bool value) {
		if (statusBar != null)
		    statusBar.selected = value;
	}
	
	public virtual void SetPlatform(Platform value) { platform = value; }

	void Update() {
		switch (state) {
			case State.Construction :
				if((construtionTimer -= Time.deltaTime) <= 0) {
					OnConstructionCompleted();
				} else {
					if(statusBar != null) statusBar.SetStatus(construtionProgress);
					// Raised every frame during construction so that listeners can follow
					// progress.
					if(onStateUpdated != null) onStateUpdated.Invoke(this, state);
				}
				break;
			case State.Repairing:
				if(repairCooldown > 0f) {
					repairCooldown -= Time.deltaTime;
				} else if(heathRate < 1f) {
					// Repair cost accrues fractionally and is charged in whole units. With price
					// 100, repairSpeed 5, health 100 and a 0.02 s frame, delta is 0.001 and the
					// balance grows by 0.1 per frame; after ten frames one unit is paid and 0.01
					// is passed to RestoreHealth.
					var delta = repairSpeed * Time.deltaTime / health;
					repairingBalance += price * delta;
					var cash = (int)repairingBalance;
					if (cash > 0) {
						if (faction.Payment(cash)) {
							repairingBalance -= cash;
							RestoreHealth((float)cash / price);
							if (statusBar != null) statusBar.SetStatus(heathRate);
						} else {
							// When the faction can't pay, repair stops and waits for another
							// Repair call, and the unspent balance is kept.
							SetState(State.Repairable);
							platform.SetMode(Platform.Mode.Default);
						}
					}						
				} else {
					SetState(State.Default);
					platform.SetMode(Platform.Mode.Default);
					repairingBalance = 0f;
				}
				break;
		}
	}

    public override void Hit(Damage damage) {
		base.Hit(damage);

		if(state == State.Default && heathRate < 1f) {
			// Set directly rather than through SetState, so onStateUpdated is not raised for this
			// change.
			state = State.Repairable;
		}

        if (statusBar != null) statusBar.SetStatus(heathRate);
    }
	
	public void Repair() {
		if (state == State.Repairable) {
			// Repairing starts only after a one-second pause.
			repairCooldown = REPAIR_COOLDOWN;
			SetState(State.Repairing);
			platform.SetMode(Platform.Mode.Construction);
		}
	}
	
	public override void Explose() {
		view.Explode();
		Destroy();
	}
	
	public override void Destroy() {
		// Subclass cleanup runs first, while the platform and view still exist.
		OnDestroyed();

		platform.SetStructure(null);
		platform = null;

		if (statusBar != null) {
			statusBar.Remove();
			statusBar = null;
		}
		
		view.Close();
		
		base.Destroy();
		Remove();
	}

	protected virtual void OnDestroyed() { }

	protected virtual void OnConstructionCompleted() {
		// Damage taken during construction leaves the finished structure Repairable.
		SetState(heathRate < 1f ? State.Repairable : State.Default);
		platform.SetMode(Platform.Mode.Default);

		view.SetStage(DEFAULT_STAGE);

		if (statusBar != null) {
		    statusBar.SetType(DEFAULT_STAGE);
		    statusBar.SetStatus(heathRate);
		}
		
		if (onConstructionCompleted != null) onConstructionCompleted.Invoke(this);
	}
	
	
	protected void SetState(State value) {
		state = value;
		if(onStateUpdated != null) onStateUpdated.Invoke(this, value);
	}
}
