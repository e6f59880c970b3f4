/*
 * Holds the AI's tuning data and scoring helpers. Two 4 by 4 tables rate each weapon against each
 * platform and each platform against each weapon. The selection methods sum table entries over
 * masks or target lists and return the index of the highest sum. The class also picks a random
 * opening among those whose structures the faction can build, and estimates battle outcomes from
 * DPS times hit points. BattleSimulator gives a stepwise estimate by replaying hits on pooled
 * copies of units and targets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AIData : MonoBehaviour {

	/// <summary>
	/// The number of weapon kinds and of platform kinds; each table holds COMPONENTS_COUNT ×
	/// COMPONENTS_COUNT entries.
	/// </summary>
	public const int COMPONENTS_COUNT = 4;

	private const int DEFAULT_WEAPON = 1;
	private const int DEFAULT_PLATFORM = 1;
	/// <summary>
	/// Scales a non-unit target's score, so a table entry of 1.0 adds only 0.2 for such a target.
	/// </summary>
	private const float STRUCTURE_EFFECTIVITY = 0.2f;

	public List<Opening> openings;

	/// <summary>
	/// Flattened row by row: the row is the weapon index and the column the platform index, read
	/// through GetWeaponEffectivity.
	/// </summary>
	public readonly float[] weaponsEffectivityTable = {
		0.5f, 0.35f, 0.4f, 0.25f,
		1.0f, 0.75f, 0.0f, 0.65f,
		0.0f, 0.00f, 1.5f, 0.00f,
		1.5f, 1.25f, 0.0f, 1.00f,
	};

	/// <summary>
	/// The row is the platform index and the column the weapon index, read through
	/// GetPlatfromEffectivity.
	/// </summary>
	public readonly float[] platformEffectivityTable = {
		0.50f, 0.25f, 1.00f, 0.15f,
		0.75f, 0.50f, 1.00f, 0.35f,
		0.60f, 1.00f, 0.25f, 1.00f,
		1.00f, 0.75f, 1.00f, 0.50f,
	};

	/// <summary>
	/// Scores each available weapon by summing its entries against every platform set in
	/// platformsMask. Unavailable weapons keep 0 and are excluded by the masked maximum. Both masks
	/// need at least COMPONENTS_COUNT entries.
	/// </summary>
	public int GetOptimalWeapon(bool[] platformsMask, bool[] availabilityMask) {
		var array = new float[COMPONENTS_COUNT];

		for (int i = 0; i < COMPONENTS_COUNT; i++) {
			if (availabilityMask[i]) {
				for (int j = 0; j < COMPONENTS_COUNT; j++)
					if (platformsMask[j])
						array[i] += GetWeaponEffectivity(i, j);
			}
		}

		return GetMaxEffectivity(array, availabilityMask);
	}

	/// <summary>
	/// Returns true as soon as one unit can damage a kind of target that is present; any non-Ground
	/// target counts as air. An empty target list or an empty squad gives false.
	/// </summary>
	public bool IsSquadEffective(AISquad squad, List<Target> targets) {
		int airTargetsCount = 0;
		int groundTargetsCount = 0;

		for (int i = 0; i < targets.Count; i++) {
			var target = targets[i];
			if (target.type == Target.Type.Ground)
				groundTargetsCount++;
			else
				airTargetsCount++;
		}

		for (int i = 0; i < squad.units.Count; i++) {
			var unit = squad.units[i];
			if ((groundTargetsCount > 0 && unit.groundDPS > 0) || ((airTargetsCount > 0 && unit.airDPS > 0)))
				return true;
		}

		return false;
	}

	public int GetOptimalPlatfrom(bool[] weaponsMask, bool[] availabilityMask) {
		var array = new float[COMPONENTS_COUNT];

		for (int i = 0; i < COMPONENTS_COUNT; i++) {
			if (availabilityMask[i]) {
				for (int j = 0; j < COMPONENTS_COUNT; j++)
					if (weaponsMask[j])
						array[i] += GetPlatfromEffectivity(i, j);
			}
		}

		return GetMaxEffectivity(array, availabilityMask);
	}

	/// <summary>
	/// The index is platformIndex * 4 + weaponIndex, so platform 2 against weapon 1 reads entry 9.
	/// </summary>
	public float GetPlatfromEffectivity(int platformIndex, int weaponIndex) {
		return platformEffectivityTable[platformIndex * COMPONENTS_COUNT + weaponIndex];
	}

	public float GetWeaponEffectivity(int weaponIndex, int platformIndex) {
		return weaponsEffectivityTable[weaponIndex * COMPONENTS_COUNT + platformIndex];
	}

	/// <summary>
	/// Ranks masked weapons only by their entry against DEFAULT_PLATFORM; the platform version
	/// below does the same against DEFAULT_WEAPON.
	/// </summary>
	public int GetMostTechnologicalWeapon(bool[] mask) {
		var array = new float[COMPONENTS_COUNT];

		for (int i = 0; i < COMPONENTS_COUNT; i++)
			if (mask[i])
				array[i] += GetWeaponEffectivity(i, DEFAULT_PLATFORM);

		return GetMaxEffectivity(array, mask);
	}

	public int GetMostTechnologicalPlatform(bool[] mask) {
		var array = new float[COMPONENTS_COUNT];

		for (int i = 0; i < COMPONENTS_COUNT; i++)
			if (mask[i])
				array[i] += GetPlatfromEffectivity(i, DEFAULT_WEAPON);

		return GetMaxEffectivity(array, mask);
	}

	/// <summary>
	/// Sums each weapon's score over all targets. A unit is scored against its platform's component
	/// index; any other target is scored against DEFAULT_PLATFORM, scaled by STRUCTURE_EFFECTIVITY.
	/// With no targets every sum is 0 and index 0 is returned.
	/// </summary>
	public int GetMostEffectiveWeapon(List<Target> targets) {
		var array = new float[COMPONENTS_COUNT];

		for (int i = 0; i < COMPONENTS_COUNT; i++)
			for (int j = 0; j < targets.Count; j++) {

				var unit = targets[j] as Unit;
				if (unit != null)
					array[i] += GetWeaponEffectivity(i, unit.platform.componentIndex);
				else
					array[i] += GetWeaponEffectivity(i, DEFAULT_PLATFORM) * STRUCTURE_EFFECTIVITY;
			}

		return GetMaxEffectivity(array);
	}

	/// <summary>
	/// Mirrors the weapon version, except that a unit target is scored by its weapon's component
	/// index.
	/// </summary>
	public int GetMostEffectivePlatform(List<Target> targets) {
		var array = new float[COMPONENTS_COUNT];

		for (int i = 0; i < COMPONENTS_COUNT; i++)
			for (int j = 0; j < targets.Count; j++) {

				var unit = targets[j] as Unit;
				if (unit != null)
					array[i] += GetPlatfromEffectivity(i, unit.weapon.componentIndex);
				else
					array[i] += GetPlatfromEffectivity(i, DEFAULT_WEAPON) * STRUCTURE_EFFECTIVITY;
			}

		return GetMaxEffectivity(array);
	}

	/// <summary>
	/// Uses the same scoring, but only masked weapons get a score or can win.
	/// </summary>
	public int GetMostEffectiveWeapon(List<Target> targets, bool[] mask) {
		var array = new float[COMPONENTS_COUNT];

		for (int i = 0; i < COMPONENTS_COUNT; i++) {
			if (mask[i])
				for (int j = 0; j < targets.Count; j++) {

					var unit = targets[j] as Unit;
					if (unit != null)
						array[i] += GetWeaponEffectivity(i, unit.platform.componentIndex);
					else
						array[i] += GetWeaponEffectivity(i, DEFAULT_PLATFORM) * STRUCTURE_EFFECTIVITY;
				}
		}

		return GetMaxEffectivity(array, mask);
	}

	/// <summary>
	/// Each contribution is reduced by the candidate's own rate, clamped to 0..1. For example,
	/// effectivity 0.8 with rate 0.25 adds 0.6, and a rate of 1 or more adds nothing.
	/// </summary>
	public int GetMostEffectiveWeapon(List<Target> targets, float[] rates, bool[] mask) {
		var array = new float[COMPONENTS_COUNT];

		for (int i = 0; i < COMPONENTS_COUNT; i++) {
			if (mask[i])
				for (int j = 0; j < targets.Count; j++) {
					var effectivity = 0f;

					var unit = targets[j] as Unit;
					if (unit != null)
						effectivity = GetWeaponEffectivity(i, unit.platform.componentIndex);
					else
						effectivity = GetWeaponEffectivity(i, DEFAULT_PLATFORM) * STRUCTURE_EFFECTIVITY;

					array[i] += effectivity - effectivity * Mathf.Clamp01(rates[i]);
				}
		}

		return GetMaxEffectivity(array, mask);
	}

	public int GetMostEffectivePlatform(List<Target> targets, bool[] mask) {
		var array = new float[COMPONENTS_COUNT];

		for (int i = 0; i < COMPONENTS_COUNT; i++) {
			if (mask[i])
				for (int j = 0; j < targets.Count; j++) {

					var unit = targets[j] as Unit;
					if (unit != null)
						array[i] += GetPlatfromEffectivity(i, unit.weapon.componentIndex);
					else
						array[i] += GetPlatfromEffectivity(i, DEFAULT_WEAPON) * STRUCTURE_EFFECTIVITY;
				}
		}

		return GetMaxEffectivity(array, mask);
	}

	public int GetMostEffectivePlatform(List<Target> targets, float[] rates, bool[] mask) {
		var array = new float[COMPONENTS_COUNT];

		for (int i = 0; i < COMPONENTS_COUNT; i++) {
			if (mask[i])
				for (int j = 0; j < targets.Count; j++) {
					var effectivity = 0f;

					var unit = targets[j] as Unit;
					if (unit != null)
						effectivity = GetPlatfromEffectivity(i, unit.weapon.componentIndex);
					else
						effectivity = GetPlatfromEffectivity(i, DEFAULT_WEAPON) * STRUCTURE_EFFECTIVITY;

					array[i] += effectivity - effectivity * Mathf.Clamp01(rates[i]);
				}
		}

		return GetMaxEffectivity(array, mask);
	}

	/// <summary>
	/// The strict comparison keeps the lowest index on ties.
	/// </summary>
	private int GetMaxEffectivity(float[] array) {
		var index = 0;
		float max = Mathf.NegativeInfinity;

		for (int i = 0; i < array.Length; i++)
			if (array[i] > max) {
				index = i;
				max = array[i];
			}

		return index;
	}

	/// <summary>
	/// Only masked indices compete; if none is set, the result is 0.
	/// </summary>
	private int GetMaxEffectivity(float[] array, bool[] mask) {
		var index = 0;
		float max = Mathf.NegativeInfinity;

		for (int i = 0; i < array.Length; i++)
			if (mask[i] && array[i] > max) {
				index = i;
				max = array[i];
			}

		return index;
	}

	/// <summary>
	/// Integer Random.Range excludes its maximum, so every available opening is equally likely.
	/// Returns null when none is available.
	/// </summary>
	public Opening GetRandomOpening(Faction faction) {
		List<Opening> options = new List<Opening>();

		for (int i = 0; i < openings.Count; i++)
			if (openings[i].CheckAvailability(faction))
				options.Add(openings[i]);

		if (options.Count == 0)
			return null;

		return options[UnityEngine.Random.Range(0, options.Count)];
	}

	/// <summary>
	/// Each side's power for each kind is the sum of DPS times hit points; in this overload every
	/// unit of every squad counts.
	/// </summary>
	public float GetBattleChance(List<AISquad> squads, List<Target> targets) {
		float unitsAirPower = 0;
		float unitsGroundPower = 0;

		float targetsAirPower = 0;
		float targetsGroundPower = 0;

		for (int i = 0; i < squads.Count; i++) {
			var squad = squads[i];
			for (int j = 0; j < squad.units.Count; j++) {
				var unit = squad.units[j];

				unitsAirPower += unit.airDPS * unit.hitPoints;
				unitsGroundPower += unit.groundDPS * unit.hitPoints;
			}
		}

		for (int i = 0; i < targets.Count; i++) {
			var target = targets[i];
			targetsAirPower += target.airDPS * target.hitPoints;
			targetsGroundPower += target.groundDPS * target.hitPoints;
		}

		return CalculateChance(unitsAirPower, unitsGroundPower, targetsAirPower, targetsGroundPower);
	}

	/// <summary>
	/// Only squad units within range of point count, judged by IsDistanceLow, while every target
	/// counts.
	/// </summary>
	public float GetBattleChance(List<AISquad> squads, List<Target> targets, Vector3 point, float range) {
		float unitsAirPower = 0;
		float unitsGroundPower = 0;

		float targetsAirPower = 0;
		float targetsGroundPower = 0;

		for (int i = 0; i < squads.Count; i++) {
			var squad = squads[i];
			for (int j = 0; j < squad.units.Count; j++) {
				var unit = squad.units[j];
				if (unit.position.IsDistanceLow(point, range)) {
					unitsAirPower += unit.airDPS * unit.hitPoints;
					unitsGroundPower += unit.groundDPS * unit.hitPoints;
				}
			}
		}

		for (int i = 0; i < targets.Count; i++) {
			var target = targets[i];
			targetsAirPower += target.airDPS * target.hitPoints;
			targetsGroundPower += target.groundDPS * target.hitPoints;
		}

		return CalculateChance(unitsAirPower, unitsGroundPower, targetsAirPower, targetsGroundPower);
	}

	/// <summary>
	/// Counts only units within the squad's vision of its own position.
	/// </summary>
	public float GetBattleChance(AISquad squad, List<Target> targets) {
		float unitsAirPower = 0;
		float unitsGroundPower = 0;

		float targetsAirPower = 0;
		float targetsGroundPower = 0;

		for (int i = 0; i < squad.units.Count; i++) {
			var unit = squad.units[i];
			if (unit.position.IsDistanceLow(squad.position, squad.vision)) {
				unitsAirPower += unit.airDPS * unit.hitPoints;
				unitsGroundPower += unit.groundDPS * unit.hitPoints;
			}
		}

		for (int i = 0; i < targets.Count; i++) {
			var target = targets[i];
			targetsAirPower += target.airDPS * target.hitPoints;
			targetsGroundPower += target.groundDPS * target.hitPoints;
		}

		return CalculateChance(unitsAirPower, unitsGroundPower, targetsAirPower, targetsGroundPower);
	}

	/// <summary>
	/// A positive difference reduces to the difference over the units' total power, and a negative
	/// one to the difference over the targets' total power, so the sum stays between -1 and 1.
	/// Example: units with ground 100 and air 0 against targets with ground 60 and air 0 give
	/// 40/100 = 0.4 plus 0 for air.
	/// </summary>
	private float CalculateChance(float unitsAirPower, float unitsGroundPower, float targetsAirPower, float targetsGroundPower) {
		float differenceGroundPower = unitsGroundPower - targetsGroundPower;
		float differenceAirPower = unitsAirPower - targetsAirPower;

		float groundChance = 
			differenceGroundPower == 0 
			? 0 
			: differenceGroundPower > 0 
			? differenceGroundPower / unitsGroundPower * (unitsGroundPower / (unitsGroundPower + unitsAirPower))
			: differenceGroundPower / targetsGroundPower * (targetsGroundPower / (targetsGroundPower + targetsAirPower));

		float airChance =
			differenceAirPower == 0
			? 0
			: differenceAirPower > 0
			? differenceAirPower / unitsAirPower * (unitsAirPower / (unitsAirPower + unitsGroundPower))
			: differenceAirPower / targetsAirPower * (targetsAirPower / (targetsAirPower + targetsGroundPower));

		return groundChance + airChance;
	}

	[Serializable]
	public class Opening {
		public string name;
		public InteruptCondition interuptCondition;

		public List<TechnologyModule.Buildings> structures;
		public List<Phase> phases;

		/// <summary>
		/// Every listed structure must be available to the faction's constructor; an empty list
		/// always passes.
		/// </summary>
		public bool CheckAvailability(Faction faction) {
			for (int i = 0; i < structures.Count; i++)
				if (!faction.constructor.CheckStructureAvailability((int)structures[i]))
					return false;

			return true;
		}

		public enum InteruptCondition {
			MilitaryLose, TechnicalLose,
		}

		/// <summary>
		/// AIController.InitPhase applies these intensities. conditionParam is a structure index
		/// for Structure, a count reached or exceeded for UnitsCount, and a count fallen to or
		/// below for AttackFailed.
		/// </summary>
		[Serializable]
		public class Phase {
			public string name;

			public float economic;
			public float technology;
			public float military;
			public float tactical;

			public TacticalModule.Mode tacticalMode;

			public Condition endingCondition;
			public int conditionParam;

			public enum Condition {
				Structure, UnitsCount, AttackFailed,
			}
		}
	}

	/// <summary>
	/// Call Init before Simulate. Init returns the previous run's elements to the pool, so later
	/// runs reuse earlier Element objects.
	/// </summary>
	public class BattleSimulator {
		private List<Element> allies = new List<Element>();
		private List<Element> enemies = new List<Element>();

		private Queue<Element> pool = new Queue<Element>();

		private void Clear() {
			for (int i = 0; i < allies.Count; i++)
				pool.Enqueue(allies[i]);
			allies.Clear();

			for (int i = 0; i < enemies.Count; i++)
				pool.Enqueue(enemies[i]);
			enemies.Clear();
		}

		private Element GetNewElement(Target target) {
			if (pool.Count > 0) {
				var element = pool.Dequeue();
				element.Init(target);
				return element;
			} else {
				var element = new Element();
				element.Init(target);
				return element;
			}
		}

		public void Init(List<Unit> units, List<Target> targets) {
			Clear();

			for (int i = 0; i < units.Count; i++)
				allies.Add(GetNewElement(units[i]));

			for (int i = 0; i < targets.Count; i++)
				enemies.Add(GetNewElement(targets[i]));
		}

		/// <summary>
		/// In each round the allies strike, then the living enemies strike back. Rounds repeat
		/// until neither side lands a hit, and speed scales every hit. Returns the allies' mean
		/// remaining rate, or, when that is 0, minus the enemies' mean. For example, allies at 0.5
		/// and 0 give 0.25, and dead allies against enemies at 1 and 0.5 give -0.75.
		/// </summary>
		public float Simulate(float speed = 1) {
			int hits = 0;
			do {
				hits = Attack(allies, enemies, speed) + Attack(enemies, allies, speed);
			} while (hits > 0);

			float allyPower = 0;
			for (int i = 0; i < allies.Count; i++)
				allyPower += allies[i].hitPointsRate / allies.Count;

			float enemyPower = 0;
			for (int i = 0; i < enemies.Count; i++)
				enemyPower += enemies[i].hitPointsRate / enemies.Count;

			return allyPower > 0 ? allyPower : -enemyPower;
		}

		/// <summary>
		/// Each living attacker hits only the first living target whose type it can damage, so
		/// damage piles onto list order. Returns the number of hits.
		/// </summary>
		private int Attack(List<Element> units, List<Element> targets, float speed) {
			int hits = 0;

			for (int i = 0; i < units.Count; i++) {
				var unit = units[i];

				if (unit.alive) {
					for (int j = 0; j < targets.Count ; j++) {
						var target = targets[j];

						if (target.alive) {
							if (target.type == Target.Type.Ground) {
								if (unit.groundDamage > 0) {
									target.Hit(unit.groundDamage * speed);
									hits++;
									break;
								}
							} else
								if (unit.airDamage > 0) {
									target.Hit(unit.airDamage * speed);
									hits++;
									break;
								}
						}
					}
				}
			}

			return hits;
		}

		private class Element {
			public Target.Type type;
			public float hitPoints;
			public float injury;

			public float groundDamage;
			public float airDamage;

			/// <summary>
			/// With zero hit points this divides by zero. Overkill leaves a dead element at 0, not
			/// below.
			/// </summary>
			public float hitPointsRate {
				get { return Mathf.Max(0f, 1f - injury / hitPoints); }
			}

			/// <summary>
			/// An element is dead once injury reaches hitPoints; injury can keep growing past that.
			/// </summary>
			public bool alive {
				get { return hitPoints > injury; }
			}

			public void Hit(float damage) {
				injury += damage;
			}

			/// <summary>
			/// Resets injury so that a pooled element starts fresh.
			/// </summary>
			public void Init(Target target) {
				hitPoints = target.hitPoints;
				type = target.type;

				groundDamage = target.groundDPS;
				airDamage = target.airDPS;

				injury = 0;
			}
		}
	}
}
