/*
 * Keeps running totals for one faction: pre-tax income, structures and units built, and units
 * lost. Init subscribes these counters to the faction's and its constructor's events, so it needs
 * a faction whose constructor is set.
 */
using UnityEngine;

public class FactionStatistics : MonoBehaviour {
	public int minerals;
	public int structures;
	public int units;
	public int lost;

	public void Init (Faction faction) {
		faction.constructor.onStructureConstructed += OnStructureConstructed;
		faction.constructor.onUnitConstructed += OnUnitConstructed;
		faction.onIncome += OnFactionIncome;
		faction.onElementRemoved += OnElementRemoved;
	}

	void OnElementRemoved (Faction faction, Target target) {
		if (target as Unit != null) {
			++lost;
		}
	}

	void OnFactionIncome (Faction faction, int income) {
		minerals += income;
	}

	void OnUnitConstructed (UnitConstructor constructor, Unit unit) {
		++units;
	}

	void OnStructureConstructed (UnitConstructor constructor, Structure structure) {
		++structures;
	}

	/// <summary>
	/// Overwrites all four counters at once with values supplied from outside.
	/// </summary>
	public void SyncData (int minerals, int structures, int units, int lost) {
		this.minerals = minerals;
		this.structures = structures;
		this.units = units;
		this.lost = lost;
	}
}
