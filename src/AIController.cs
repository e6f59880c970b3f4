/*
 * Drives one faction's computer opponent. Init connects it to the faction, the faction's
 * constructor and every map control point. FixedUpdate then gives turns to four modules in round
 * robin, at an action rate drawn at random for each controller. Module intensities first come from
 * a random opening, whose phases advance on construction and loss events. After the last phase
 * ends, or once invasion chance exceeds 0.5, DynamicModulesControl sets intensities from module
 * effectivity instead. The controller also keeps the owned control points and the enemy targets
 * tracked near them, which modules query through the range helpers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AIController : AObject {

	/// <summary>
	/// The same delay value is passed to RandomizeTick in Start and to GetTick in FixedUpdate.
	/// </summary>
	private const int TARGETS_CHECK_DELAY = 20;
	private const int UPDATE_BEHAVIOUR_DELAY = 50;

	/// <summary>
	/// Only maxCaution has an initializer, so minCaution starts at 0. Init draws caution between
	/// the two.
	/// </summary>
	public float minCaution, maxCaution = 1;
	/// <summary>
	/// Bounds for actions per second. Unity's integer Random.Range excludes its maximum, so with 10
	/// and 20 the rate is 10 to 19.
	/// </summary>
	public int minAPS = 10;
	public int maxAPS = 20;
	public float caution { get; private set; }
	public List<ControlPoint> controlPoints { get; private set; }
	public List<Target> targets { get; private set; }
	public Faction faction { get; private set; }
	public ControlPoint mainPoint { get; private set; }
	public Map map { get; private set; }

	public float incomeTax;

	public AIData data;
	public MilitaryModule militaryModule;
	public TacticalModule tacticModule;
	public EconomicModule economicModule;
	public TechnologyModule technologyModule;

	private AIData.Opening opening;
	private AIData.Opening.Phase activePhase;
	private List<AIModule> activeModules;
	public event Action<AIController,Target> onTargetAdded;
	public event Action<AIController,ControlPoint> onMainPointUpdated;

	private float cooldown;
	private int moduleIndex;
	private float actionCooldown;
	private float timer;
	private int phaseIndex;

	/// <summary>
	/// Clones this component's object and restores the name, which Unity's Instantiate would
	/// otherwise suffix with "(Clone)".
	/// </summary>
	public AIController Instantiate() {
		var controller = Instantiate<AIController>(this);
		controller.name = this.name;
		return controller;
	}

	private void Start() {
		RandomizeTick(TARGETS_CHECK_DELAY);
	}

	/// <summary>
	/// Must run before the first FixedUpdate, because activeModules, targets and controlPoints are
	/// created here and FixedUpdate reads them.
	/// </summary>
	public void Init(Scenario scenario, Faction faction, ControlPoint controlPoint) {
		transform.parent = faction.transform;

		this.faction = faction;
		mainPoint = controlPoint;
		map = Map.Find();

		faction.incomeTax = incomeTax;

		faction.constructor.onStructureConstructed += OnStructureConstructed;
		faction.constructor.onUnitConstructed += OnUnitConstructed;

		faction.onElementRemoved += OnElementRemoved;

		// Every point is subscribed, not just owned ones, so a capture anywhere on the map reaches
		// OnControlPointFactionSet.
		for (int i = 0; i < map.controlPoints.Length; i++)
			map.controlPoints[i].onFactionSet += OnControlPointFactionSet;

		targets = new List<Target>();
		controlPoints = new List<ControlPoint>();
		controlPoints.Add(controlPoint);

		// Init modules
		activeModules = new List<AIModule>();
		activeModules.Add(militaryModule);
		activeModules.Add(tacticModule);
		activeModules.Add(economicModule);
		activeModules.Add(technologyModule);

		// Each module receives the controller here, before InitPhase below sets any intensity on
		// it.
		for (int i = 0; i < activeModules.Count; i++)
			activeModules[i].Init(this);

		// Example: if Range returns 12, a module turn comes every 1/12 ≈ 0.083 s. The random
		// starting timer places this controller's first turn somewhere inside that interval.
		actionCooldown = 1f / UnityEngine.Random.Range(minAPS, maxAPS);
		timer = UnityEngine.Random.Range(0, actionCooldown);

		caution = UnityEngine.Random.Range(minCaution, maxCaution);

		// With no available opening there is no phase, and FixedUpdate hands control straight to
		// DynamicModulesControl. phaseIndex is still 0 on a fresh instance.
		opening = data.GetRandomOpening(faction);
		if (opening != null) {
			activePhase = opening.phases[phaseIndex];
			technologyModule.SetOrderList(opening.structures);
			InitPhase(activePhase);
		}
	}

	/// <summary>
	/// An AttackFailed phase ends once losses bring the tactical unit count down to conditionParam
	/// or below.
	/// </summary>
	private void OnElementRemoved(Faction faction, Target target) {
		if (activePhase != null && activePhase.endingCondition == AIData.Opening.Phase.Condition.AttackFailed)
			if (tacticModule.GetUnitsCount() <= activePhase.conditionParam)
				NextPhase();
	}

	/// <summary>
	/// Example: with conditionParam 8, the construction that makes the tactical unit count reach 8
	/// calls NextPhase.
	/// </summary>
	private void OnUnitConstructed(UnitConstructor constructor, Unit unit) {
		if (activePhase != null && activePhase.endingCondition == AIData.Opening.Phase.Condition.UnitsCount)
			if (tacticModule.GetUnitsCount() >= activePhase.conditionParam)
				NextPhase();
	}

	/// <summary>
	/// Here conditionParam is compared with the constructor's structure index, not with a count.
	/// </summary>
	private void OnStructureConstructed(UnitConstructor constructor, Structure structure) {
		if (activePhase != null && activePhase.endingCondition == AIData.Opening.Phase.Condition.Structure)
			if (constructor.GetStructureIndex(structure) == activePhase.conditionParam)
				NextPhase();
	}

	/// <summary>
	/// Past the last phase activePhase becomes null. Every phase handler checks for null, so the
	/// opening stays finished and dynamic control runs from the next behaviour tick.
	/// </summary>
	private void NextPhase() {
		phaseIndex++;

		if (phaseIndex < opening.phases.Count) {
			activePhase = opening.phases[phaseIndex];
			InitPhase(activePhase);
		} else
			activePhase = null;
	}

	/// <summary>
	/// Every phase overwrites all four intensities and the tactical mode, so nothing carries over
	/// from the previous phase.
	/// </summary>
	private void InitPhase(AIData.Opening.Phase phase) {
		militaryModule.SetItensity(phase.military);
		economicModule.SetItensity(phase.economic);
		technologyModule.SetItensity(phase.technology);
		tacticModule.SetItensity(phase.tactical);
		tacticModule.mode = phase.tacticalMode;
	}

	/// <summary>
	/// Adds faction targets lying within vision range of any owned control point. The break stops
	/// at the first such point, so each target is subscribed and announced once. A tracked target
	/// that leaves range stays tracked; only destruction or RemoveTarget drops it.
	/// </summary>
	private void CheckTargets() {
		for (int i = 0; i < faction.targets.Count; i++) {
			Target target = faction.targets[i];

			if (!targets.Contains(target)) {

				for (int j = 0; j < controlPoints.Count; j++) {
					var point = controlPoints[j];
					if (target.position.IsRangeLow(point.position, point.vistionRange)) {
						target.onDestroyed += OnTargetDestroyed;
						targets.Add(target);

						if (onTargetAdded != null)
							onTargetAdded(this, target);

						break;
					}
				}

			}
		}
	}

	private void FixedUpdate() {
		// At most one module turn happens per fixed step. Adding actionCooldown instead of
		// resetting the timer keeps the overshoot, so the average rate holds. moduleIndex advances
		// only when UpdateModule returns true, so a module can keep its turn across several
		// actions.
		if ((timer -= Time.deltaTime) <= 0) {
			if (activeModules.Count > 0) {
				if (activeModules[moduleIndex].UpdateModule()) 
					moduleIndex = (moduleIndex + 1) % activeModules.Count;
			}
			timer += actionCooldown;
		}

		if (GetTick(TARGETS_CHECK_DELAY)) {
			CheckTargets();
		}

		// While an opening runs, an invasion chance above 0.5 drops it for good: the phase is
		// cleared, the technology build order is reset, and dynamic control takes over. With no
		// phase, intensities are recomputed on every behaviour tick.
		if (CheckTick(UPDATE_BEHAVIOUR_DELAY)) {
			if (activePhase != null) {
				if (tacticModule.GetInvasionChance() > 0.5f) {
					activePhase = null;
					technologyModule.ResetOrderList();

					DynamicModulesControl();
				}
			} else {
				DynamicModulesControl();
			}
		}
	}

	/// <summary>
	/// Keeps controlPoints in step with ownership changes anywhere on the map, skipping duplicates
	/// on capture. Losing the last point disables the component, which stops FixedUpdate.
	/// </summary>
	private void OnControlPointFactionSet(ControlPoint controlPoint, Faction faction) {

		if (this.faction == faction) {
			if (!controlPoints.Contains(controlPoint))
				controlPoints.Add(controlPoint);
		} else {
			if (controlPoints.Contains(controlPoint)) {
				controlPoints.Remove(controlPoint);

				// The main point is re-picked after removal, so the lost point can't win the vote.
				if (controlPoint == mainPoint)
					UpdateMainPoint();

				if (controlPoints.Count == 0)
					enabled = false;
			}
		}
	}

	/// <summary>
	/// Picks module intensities by tactical effectivity band: above 0.75, above 0.5, or otherwise.
	/// Example: effectivity 0.6, economic effectivity 0.3 and technology effectivity 1.2 give
	/// economic 0.75, military 1, technology 0.25 and tactical 0.75.
	/// </summary>
	private void DynamicModulesControl() {

		float effectivity = tacticModule.GetEffectivity();
		if (effectivity > 0.75f) {
			var technologyEffectivity = technologyModule.GetEffectivity();

			if (technologyEffectivity > 1) {
				technologyModule.SetItensity(0.5f);
				militaryModule.SetItensity(0.75f);
			} else {
				technologyModule.SetItensity(0.75f);
				militaryModule.SetItensity(0.5f);
			}
			economicModule.SetItensity(1);
			tacticModule.SetItensity(1);
		} else if (effectivity > 0.5f) {
			if (economicModule.GetEffectivity() > 0.5f) {
				economicModule.SetItensity(0.5f);
			} else {
				economicModule.SetItensity(0.75f);
			}

			var technologyEffectivity = technologyModule.GetEffectivity();
			if (technologyEffectivity > 1) {
				militaryModule.SetItensity(1);
				technologyModule.SetItensity(0.25f);
			} else {
				militaryModule.SetItensity(0.75f);
				technologyModule.SetItensity(0.5f);
			}
			tacticModule.SetItensity(0.75f);
		} else {
			militaryModule.SetItensity(1);
			tacticModule.SetItensity(0.5f);

			var technologyEffectivity = technologyModule.GetEffectivity();
			if (technologyEffectivity > 1) {
				technologyModule.SetItensity(0);
			} else {

				technologyModule.SetItensity(0.5f);
			}

			// In the lowest band, a positive invasion chance calls Release on technology when its
			// effectivity exceeds 1. It also releases the economy and drops it to 0 when economic
			// effectivity exceeds 0.5; otherwise the economy is only slowed.
			var invasionChance = tacticModule.GetInvasionChance();

			if (invasionChance > 0) {
				if (technologyEffectivity > 1)
					technologyModule.Release();

				if (economicModule.GetEffectivity() > 0.5f) {
					economicModule.Release();
					economicModule.SetItensity(0);
				} else {
					economicModule.SetItensity(0.25f);
				}
			} else {
				if (economicModule.GetEffectivity() > 0.5f) {
					economicModule.SetItensity(0.25f);
				} else
					economicModule.SetItensity(0.5f);
			}
		}

		// The mode is recomputed after every band and is aggressive only when military effectivity
		// exceeds 0.75.
		tacticModule.mode = (militaryModule.GetEffectivity() > 0.75f ? TacticalModule.Mode.Aggressive : TacticalModule.Mode.Passive);
	}

	/// <summary>
	/// Chooses the owned point with the most structures. The strict comparison keeps the first
	/// point on ties, and starting at -1 lets a point with zero structures win. An empty list
	/// leaves mainPoint unchanged and raises no event.
	/// </summary>
	private void UpdateMainPoint() {
		ControlPoint resultPoint = null;
		int maxStructureCount = -1;

		for (int i = 0; i < controlPoints.Count; i++) {
			var controlPoint = controlPoints[i];
			var structureCount = controlPoint.GetStructuresCount();

			if (structureCount > maxStructureCount) {
				maxStructureCount = structureCount;
				resultPoint = controlPoint;
			}
		}

		if (resultPoint != null) {
			mainPoint = resultPoint;

			if (onMainPointUpdated != null)
				onMainPointUpdated(this, mainPoint);
		}
	}

	/// <summary>
	/// These range queries over tracked targets use IsRangeLow. ChechEnemies instead checks all
	/// faction targets, tracked or not, and GetElementsCount counts the faction's own elements.
	/// </summary>
	public List<Target> GetTargets(Vector3 point, float range) {
		List<Target> result = new List<Target>();

		for (int i = 0; i < targets.Count; i++)
			if (targets[i].position.IsRangeLow(point, range))
				result.Add(targets[i]);

		return result;
	}

	public bool ChechEnemies(Vector3 point, float range) {
		for (int i = 0; i < faction.targets.Count; i++)
			if (faction.targets[i].position.IsRangeLow(point, range))
				return true;

		return false;
	}

	public int GetTargetsCount(Vector3 point, float range) {
		int result = 0;
		for (int i = 0; i < targets.Count; i++)
			if (targets[i].position.IsRangeLow(point, range))
				result++;

		return result;
	}

	public int GetElementsCount(Vector3 point, float range) {
		int result = 0;
		for (int i = 0; i < faction.elements.Count; i++)
			if (faction.elements[i].position.IsRangeLow(point, range))
				result++;

		return result;
	}

	/// <summary>
	/// Returns 1 when no tracked target is in range; otherwise returns the tactical module's rating
	/// for those targets.
	/// </summary>
	public float GetBattleSituation(Vector3 point, float range) {
		var targetsInRange = GetTargets(point, range);

		if (targetsInRange.Count > 0)
			return tacticModule.GetBattleSituation(targetsInRange, point, range);
		else
			return 1;
	}

	/// <summary>
	/// Only points with free platforms are considered, and the highest battle situation wins. On an
	/// equal situation, a point whose spots coefficient (resource spots minus free platforms) is
	/// negative or no higher than the best takes over. It does so if that coefficient is lower, or
	/// if its platforms ratio is lower.
	/// </summary>
	public ControlPoint GetOptimalConstructionPoint() {
		ControlPoint result = null;
		var bestSituation = float.NegativeInfinity;
		var bestPlatformsCoefficient = float.PositiveInfinity;
		int bestSpotsCoefficient = int.MaxValue;

		for (int i = 0; i < controlPoints.Count; i++) {
			var controlPoint = controlPoints[i];
			var freePlatforms = controlPoint.GetFreePlatformsCount();
			if (freePlatforms > 0) {
				var situation = GetBattleSituation(controlPoint.position, controlPoint.vistionRange);
				if (situation > bestSituation) {
					bestSituation = situation;
					result = controlPoint;

					bestSpotsCoefficient = economicModule.GetResourcesSpots(controlPoint) - freePlatforms;
					bestPlatformsCoefficient = GetPlatformsRatio(freePlatforms, controlPoint.platforms.Length);
				} else if (situation == bestSituation) {

					int spotsCoefficient = economicModule.GetResourcesSpots(controlPoint) - freePlatforms;
					if (spotsCoefficient < 0 || spotsCoefficient <= bestSpotsCoefficient) {
						var platformsCoefficient = GetPlatformsRatio(freePlatforms, controlPoint.platforms.Length);
						if (spotsCoefficient < bestSpotsCoefficient || platformsCoefficient < bestPlatformsCoefficient) {
							bestSpotsCoefficient = spotsCoefficient;
							bestPlatformsCoefficient = platformsCoefficient;
							result = controlPoint;
						}
					}
				}
			}
		}

		// A non-positive best situation still returns the point when own elements nearby at least
		// match tracked targets nearby. Otherwise, or when no point has free platforms, the result
		// is null.
		if (bestSituation > 0)
			return result;
		else if (result != null) {
			int elementsNearby = GetElementsCount(result.position, result.vistionRange);
			int enemiesNearby = GetTargetsCount(result.position, result.vistionRange);
			if (elementsNearby >= enemiesNearby)
				return result;
		}

		return null;
	}

	/// <summary>
	/// Example with 6 platforms, so a limit of 3: 4 free gives 4 - 6 = -2, 3 free gives 0, and 2
	/// free gives 1. Lower values win ties in GetOptimalConstructionPoint.
	/// </summary>
	private float GetPlatformsRatio(float freePlatformsCount, float platformCount) {
		var limit = platformCount / 2;
		return (freePlatformsCount > limit) ? freePlatformsCount - platformCount : limit - freePlatformsCount;
	}

	/// <summary>
	/// Subscribes to onDestroyed once for each newly tracked target. RemoveTarget undoes this and
	/// ignores untracked targets, and OnTargetDestroyed routes destruction through it.
	/// </summary>
	public void AddTarget(Target target) {
		if (!targets.Contains(target)) {
			target.onDestroyed += OnTargetDestroyed;
			targets.Add(target);

			if (onTargetAdded != null)
				onTargetAdded(this, target);
		}
	}

	public void RemoveTarget(Target target) {
		if (targets.Contains(target)) {
			target.onDestroyed -= OnTargetDestroyed;
			targets.Remove(target);
		}
	}

	private void OnTargetDestroyed(Target target) {
		RemoveTarget(target);
	}
}
