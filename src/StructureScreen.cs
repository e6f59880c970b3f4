/*
 * Shows details for one structure at a time and keeps them current by subscribing to its state,
 * health and destruction events in Show and unsubscribing in Close. Repair and remove clicks are
 * forwarded as events carrying this screen. The selected structure stays readable through the
 * structure property until Close clears it. Init should run before Show so the renderer for the
 * icon is available.
 */
using UnityEngine;

using System;

public class StructureScreen : UIScreen {

	public UIButton closeButton;
	public UIButton removeButton;
	public UIButton repairButton;

	public UIText headerLabel;
	public UIText statusLabel;
	public RenderTexture iconTexture;

	private const string DEFAULT_FORMAT = "{0}/{1}";
	private const string PROGRESS_FORMAT = "{0}%";

	public Structure structure {
		get;
		private set;
	}

	public event Action<StructureScreen> onRepairClicked;
	public event Action<StructureScreen> onRemoveClicked;

	private UnitRenderer unitRenderer;

	void Start() {
		closeButton.onClicked += delegate (UIButton obj) {
			Close();
		};
		removeButton.onClicked += delegate (UIButton obj) {
			if (onRemoveClicked != null) {
				onRemoveClicked(this);
			}
		};
		repairButton.onClicked += delegate (UIButton obj) {
			if (onRepairClicked != null) {
				onRepairClicked(this);
			}
		};
	}

	public void Init(Faction faction) {
		// When this yields null, Show leaves the icon texture untouched.
		unitRenderer = UnitRenderer.Find();
	}

	public void Show(Structure structure) {
		this.structure = structure;
		structure.onStateUpdated += OnStructureStateUpdated;
		structure.onHealthUpdated += OnStructureHealthUpdated;
		structure.onDestroyed += OnStructureDestroyed;
		if (structure.ready) {
			// A ready structure shows current/max, so health 200 and heathRate 0.5 give "100/200".
			// Otherwise construction progress 0.42 shows as "42%".
			int maxHealth = Mathf.RoundToInt(structure.health);
			statusLabel.text = string.Format(DEFAULT_FORMAT, Mathf.RoundToInt(maxHealth*structure.heathRate), maxHealth);
		}else {
			statusLabel.text = string.Format(PROGRESS_FORMAT, Mathf.RoundToInt(100*structure.construtionProgress));
		}
		// Repair is enabled only in the Repairable state, and the state handler keeps this in
		// sync.
		repairButton.disable = structure.state != Structure.State.Repairable;
		
		if (unitRenderer != null) {
			unitRenderer.RenderStructure(structure.name, iconTexture);
		}
		headerLabel.text = structure.title;
		Show();
	}

	void OnStructureDestroyed (Target target) {
		// Close also drops the subscriptions, so a destroyed structure sends no further updates
		// here.
		Close();
	}

	void OnStructureStateUpdated (Structure structure, Structure.State state)  {
		repairButton.disable = state != Structure.State.Repairable;
		if (state == Structure.State.Construction) {
			statusLabel.text = string.Format(PROGRESS_FORMAT, Mathf.RoundToInt(100*structure.construtionProgress));
		}else {
			int maxHealth = Mathf.RoundToInt(structure.health);
			statusLabel.text = string.Format(DEFAULT_FORMAT, Mathf.RoundToInt(structure.heathRate*maxHealth), maxHealth);
		}
	}

	public override void Close () {
		base.Close ();
		// The null check lets Close run when no structure is held, for example after the destroyed
		// handler has already closed the screen.
		if (structure != null) {
			structure.onStateUpdated -= OnStructureStateUpdated;
			structure.onDestroyed -= OnStructureDestroyed;
			structure.onHealthUpdated -= OnStructureHealthUpdated;
			structure = null;
		}
	}

	void OnStructureHealthUpdated(Target target, float healthRate) {
		if (structure.ready) {
			int max_health = Mathf.RoundToInt(structure.health);
			statusLabel.text = string.Format(DEFAULT_FORMAT, Mathf.RoundToInt(structure.heathRate*max_health), max_health);
		}
	}
}
