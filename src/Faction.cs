/*
 * Tracks one side's economy, supply and owned game elements, and mirrors the elements of its
 * enemies into a target list. Init must run first because it creates the lists that AddEnemy,
 * AddElement and FindTarget use, and it hands the faction to its constructor, upgrades, orders and
 * statistics components. Resource changes go through SetResources, which clamps the value and
 * raises onResourcesUpdated. AddEnemy subscribes to the enemy's element events, so enemy additions
 * and removals keep targets current and are re-raised as onEnemyAdded and onEnemyRemoved.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Faction : MonoBehaviour {
	/// <summary>
	/// Upper bound that SetResources clamps resources to.
	/// </summary>
	const int MAX_RESOURCES_VALUE = 9999;

	public UnitConstructor constructor;
	public UnitOrdersController orderController;
	public UpgradesController upgradesController;
	public FactionStatistics statistics;

	public int colorSchemeId;
	public bool player;
	public bool ally;
	public int resources;
	public float incomeTax;

	public Color color = Color.white;
	public Color miniMapColor = Color.white;

	public int maxSupply = 25;
	public int baseSupply = 5;
	/// <summary>
	/// Extra supply capacity on top of baseSupply; RemoveSupplyResources never lets it drop below
	/// zero.
	/// </summary>
	private int supplyResources;

	public List<Faction> enemies { get; private set; }
	public List<Target> elements { get; private set; }
	public List<Target> targets { get; private set; }

	public int supply { get; private set; }

	/// <summary>
	/// Counts supply used by owned units plus supply the order controller has reserved, so queued
	/// orders already count against the limit.
	/// </summary>
	public int totalSupply {
		get { return supply + orderController.reservedSupply; }
	}

	/// <summary>
	/// Example: baseSupply 5 and supplyResources 30 give min(25, 35) = 25 when maxSupply is 25.
	/// </summary>
	public int supplyLimit {
		get { return Mathf.Min(maxSupply, baseSupply + supplyResources); }
	}

	/// <summary>
	/// Can go negative when supply resources are removed after units already use more than the new
	/// limit.
	/// </summary>
	public int availableSupply {
		get { return supplyLimit - totalSupply; }
	}

	public event Action<Faction, int> onIncome;
	public event Action<Faction, int> onResourcesUpdated;
	public event Action<Faction> onSupplyUpdated;
	public event Action<Faction, Target> onElementAdded;
	public event Action<Faction, Target> onElementRemoved;
	public event Action<Faction, Target> onEnemyAdded;
	public event Action<Faction, Target> onEnemyRemoved;

	/// <summary>
	/// Unity gives clones a "(Clone)" name suffix, so the copy takes back this object's name.
	/// </summary>
	public Faction Instantiate () {
		Faction faction = Instantiate(this);
		faction.name = name;

		return faction;
	}

	public void Log () {
		Debug.Log(string.Format(
			"{0} R:{1}; S:{2}; W:{3}; A:{4}",
			name,
			resources,
			totalSupply,
			upgradesController.weaponsUpgrade.level,
			upgradesController.armorsUpgrade.level
		));
	}

	public void Init (ControlPoint controlPoint) {
		enemies = new List<Faction>();
		elements = new List<Target>();
		targets = new List<Target>();

		controlPoint.SetFaction(this);
	
		constructor.Init(this);
		upgradesController.Init(this);
		orderController.Init(this);
		statistics.Init(this);
	}

	/// <summary>
	/// Copies the enemy's current elements into targets, then follows later changes through its
	/// events. The null check covers an enemy whose Init has not run yet. The link is one-way, so
	/// the other faction does not list this one as an enemy.
	/// </summary>
	public void AddEnemy (Faction faction) {
		enemies.Add(faction);
		faction.onElementAdded += OnEnemyElementAdded;
		faction.onElementRemoved += OnEnemyElementRemoved;

		if (faction.elements != null) {
			targets.AddRange(faction.elements);
		}
	}

	void OnEnemyElementRemoved (Faction faction, Target target) {
		targets.Remove(target);

		if (onEnemyRemoved != null) {
			onEnemyRemoved(this, target);
		}
	}

	void OnEnemyElementAdded (Faction faction, Target target) {
		targets.Add(target);

		if (onEnemyAdded != null) {
			onEnemyAdded(this, target);
		}
	}

	public void OnSupplyUpdated () {
		if (onSupplyUpdated != null) {
			onSupplyUpdated(this);
		}
	}

	public void AddSupplyResources (int value) {
		supplyResources += value;

		OnSupplyUpdated();
	}

	public void RemoveSupplyResources (int value) {
		supplyResources = Mathf.Max(0, supplyResources - value);

		OnSupplyUpdated();
	}

	/// <summary>
	/// Subscribing to onDestroyed makes a destroyed element remove itself through RemoveElement.
	/// Only Unit elements change supply.
	/// </summary>
	public void AddElement (Target element) {
		element.onDestroyed += OnTargetDestroyed;

		Unit unit = element as Unit;

		if (unit != null) {
			supply += unit.supply;

			OnSupplyUpdated();
		}

		elements.Add(element);

		if (onElementAdded != null) {
			onElementAdded(this, element);
		}
	}

	public void RemoveElement (Target element) {
		element.onDestroyed -= OnTargetDestroyed;

		Unit unit = element as Unit;

		if (unit != null) {
			supply -= unit.supply;

			if (onSupplyUpdated != null) {
				onSupplyUpdated(this);
			}
		}

		elements.Remove(element);

		if (onElementRemoved != null) {
			onElementRemoved(this, element);
		}
	}

	void OnTargetDestroyed (Target target) {
		RemoveElement(target);
	}

	/// <summary>
	/// Example: value 100 with incomeTax 0.15 credits 100 - 15 = 85. onIncome still reports the
	/// pre-tax 100, so statistics count gross income.
	/// </summary>
	public void Income (int value) {
		SetResources(resources + (value - Mathf.RoundToInt(incomeTax * value)));

		if (onIncome != null) {
			onIncome(this, value);
		}
	}

	public void Refund (int value) {
		SetResources(resources + value);
	}

	public bool TestPayment (int value) {
		return resources >= value;
	}

	/// <summary>
	/// Pays all or nothing: when funds are short, resources stay unchanged and the call returns
	/// false.
	/// </summary>
	public bool Payment (int value) {
		if (resources >= value) {
			SetResources(resources - value);

			return true;
		}

		return false;
	}

	/// <summary>
	/// onResourcesUpdated fires on every call, even when clamping leaves the value unchanged.
	/// </summary>
	public void SetResources (int value) {
		resources = Mathf.Clamp(value, 0, MAX_RESOURCES_VALUE);

		if (onResourcesUpdated != null) {
			onResourcesUpdated(this, resources);
		}
	}

	/// <summary>
	/// Removes from the caller's list, in place, each structure the faction owns under the same
	/// name and that is ready, then returns that same list with only the missing ones. The --i
	/// undoes the index step after a removal. Example: [Barracks, Factory] with a ready Barracks: i
	/// becomes 1, Barracks is removed, i drops back to 0, and Factory is checked next.
	/// </summary>
	public List<Structure> GetRequiredStructrures (List<Structure> requiredStructrures) {
		int i = 0;

		while (i < requiredStructrures.Count) {
			Structure requiredStructure = requiredStructrures[i++];
			
			for (int j = 0; j < elements.Count; j++) {
				if (elements[j].name == requiredStructure.name) {
					Structure elementStructure = elements[j] as Structure;

					if (elementStructure != null && elementStructure.ready) {
						requiredStructrures.Remove(requiredStructure);
						--i;
						
						break;
					}
				}
			}
		}

		return requiredStructrures;
	}

	/// <summary>
	/// Matches by name only. It does not check readiness or whether the element is a Structure.
	/// </summary>
	public bool CheckStructure(Structure structure) {
		for (int j = 0; j < elements.Count; j++) {
			if (elements[j].name == structure.name) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Leaves the list unchanged and returns true only when each entry matched a ready owned
	/// structure. An empty list returns true.
	/// </summary>
	public bool CheckAvailability (List<Structure> requiredStructrures) {
		int availableStructures = requiredStructrures.Count;
		
		for (int i = 0; i < requiredStructrures.Count; i++) {
			Structure requiredStructure = requiredStructrures[i];
			
			for (int j = 0; j < elements.Count; j++) {
				if (elements[j].name == requiredStructure.name) {
					Structure elementStructure = elements[j] as Structure;
					
					if (elementStructure != null && elementStructure.ready) {
						--availableStructures;
						
						break;
					}
				}
			}
		}

		return availableStructures == 0;
	}

	/// <summary>
	/// Returns the target nearest to point by squared distance, or null when there are no targets.
	/// </summary>
	public Target FindTarget (Vector3 point, float range) {
		Target target = null;
		float minRangeSqr = float.PositiveInfinity;

		for (int i = 0; i < targets.Count; i++) {
			Target t = targets[i];
			float rangeSqr = (point - t.position).sqrMagnitude;

			if (rangeSqr < minRangeSqr) {
				minRangeSqr = rangeSqr;
				target = t;
			}
		}

		return target;
	}

	public bool IsEnemy (Faction enemy) {
		return enemies.Contains(enemy);
	}

	/// <summary>
	/// Any faction not in enemies counts as an ally, including factions with no relation at all.
	/// </summary>
	public bool IsAlly (Faction faction) {
		return this == faction || !enemies.Contains(faction);
	}

	public bool IsEnemy (Target target) {
		// A faction's own elements are never its enemies, even before the enemies lookup.
		if (target.faction == this) {
			return false;
		}

		return IsEnemy(target.faction);
	}
}
