/*
 * Runs one AI squad: a group of Unit objects gathered around the squad's `position`, with
 * `location` holding their average position. An outside caller must call Init first, because Init
 * creates the lists, and then calls UpdatedBehaviour each step. Each update refreshes aggregate
 * stats, adds or drops enemies from the faction's target list, and then gives every unit one of
 * three orders: engage the best-ranked target, retreat, or return to its formation slot. Unit hit
 * and destroy events and target destroy events feed back into `mark`, RemoveUnit and RemoveTarget.
 * onEnemyDetected and onSquadDestroyed notify the owner.
 */
using System.Collections.Generic;
using UnityEngine;

public class AISquad : AObject
{
    public enum Mode
    {
        Passive,
        Aggressive
    }

    /// <summary>
    /// Targets are picked up within this radius but dropped only beyond VISION_RANGE + SQUAD_RANGE
    /// (12), so a target near the edge does not flip in and out. The comparer also divides
    /// distances by this value.
    /// </summary>
    private const float VISION_RANGE = 8f;
    private const float SQUAD_RANGE = 4f;
    /// <summary>
    /// Units that pass this check against `position` engage targets; the others regroup. A target
    /// is only accepted within BATTLE_RANGE plus the unit's weapon range of the squad point, not of
    /// the unit.
    /// </summary>
    private const float BATTLE_RANGE = 6f;
    private const float UNIT_OFFSET = 1f;

    public Mode mode;
    public Target.Type type;
    public List<Unit> units;
    public List<Target> targets;

    /// <summary>
    /// Used only as the divisor of `staffing`; with 0, float division gives Infinity or NaN.
    /// </summary>
    private int maxUnitsCount;
    private TacticalModule module;    
    private TargetPriorityComparer targetsComparer = new TargetPriorityComparer(); 
    
    /// <summary>
    /// Eight formation slots, and unit i takes slot i % 8, so units 0 and 8 share the right slot.
    /// Diagonal slots have length √2, so with UNIT_OFFSET 1 they sit about 1.41 from the centre.
    /// </summary>
    private readonly Vector3[] unitsOffsets = new Vector3[]
        {Vector3.right, Vector3.forward, Vector3.left, Vector3.back, Vector3.right + Vector3.forward,
            Vector3.left + Vector3.forward, Vector3.right + Vector3.back, Vector3.left + Vector3.back};

    public event System.Action<AISquad> onSquadDestroyed;
    public event System.Action<AISquad, Target> onEnemyDetected;

    public Vector3 location
    {
        get; private set;
    }

    public bool inBattle
    {
        get; private set;
    }

    public float progress
    {
        get; private set;
    }

    public float healthRate
    {
        get; private set;
    }

    public float concenration
    {
        get; private set;
    }

    public float staffing
    {
        // The cast happens before division to avoid integer division; for example, 3 units of 4
        // gives 0.75.
        get { return (float)unitsCount / maxUnitsCount; }
    }

    public float vision
    {
        get { return VISION_RANGE; }
    }

    public float range
    {
        get { return SQUAD_RANGE; }
    }

    public int unitsCount
    {
        get { return units.Count; }
    }

    /// <summary>
    /// Returns an uninitialised squad; Init must follow before any other call.
    /// </summary>
    public static AISquad Instantiate(int id)
    {
        GameObject squadObject = new GameObject(string.Format("Squad[{0}]", id));
        return squadObject.AddComponent<AISquad>();
    }

    public void Init(TacticalModule module, int maxUnitsCount, Target.Type type = Target.Type.Ground)
    {
        this.module = module;
        this.type = type;
        this.maxUnitsCount = maxUnitsCount;

        this.units = new List<Unit>();
        this.targets = new List<Target>();

        parent = module.transform;
    }

    /// <summary>
    /// An empty squad does nothing, which also keeps UpdateInfos from dividing by zero.
    /// </summary>
    public void UpdatedBehaviour()
    {
        if (units.Count > 0)
        {
            UpdateInfos();
            CheckEnemies(position, VISION_RANGE, VISION_RANGE + SQUAD_RANGE);
            for (int i = 0; i < units.Count; i++)
            {
                Unit unit = units[i];
                if (targets.Count > 0)
                {
                    if (Utils.IsRangeLow(unit.position, position, BATTLE_RANGE))
                    {
                        // Aggressive squads rank targets with type and health weighting; Passive
                        // squads rank only by priority, then distance.
                        if (mode == Mode.Aggressive)
                            targetsComparer.SetParams(unit.position);
                        else
                            targetsComparer.SetParams(unit.position, false, false);

                        // The list is re-sorted for each unit because the distance term depends on
                        // that unit's position.
                        targets.Sort(targetsComparer);
                        for (int j = 0; j < targets.Count; j++)
                        {
                            Target target = targets[j];
                            // If the unit's current target ranks before any acceptable target, it
                            // keeps it and no new Attack order is issued.
                            if (unit.controller.target == target)
                                break;

                            if (unit.weapon.CheckTarget(target) && Utils.IsRangeLow(target.position, position, BATTLE_RANGE + unit.weapon.range))
                            {
                                unit.Attack(target);
                                break;
                            }
                        }                        
                        // A unit left without a target backs away from threats, but only when it
                        // is idle, so it is not re-ordered mid-move.
                        if (unit.controller.target == null)
                        {
                            if (!unit.movement.isMoving)
                                unit.MoveTo(GetOprimalSafePoint(unit, targets));
                        }
                        else if (!unit.movement.isMoving && unit.mark > 0)
                        {
                            if (UnityEngine.Random.value > unit.heathRate)
                                unit.Shift(GetOptimalAttackPoint(unit, unit.controller.target, targets));

                            unit.mark = 0;
                        }
                    }
                    else if (Utils.IsRangeHigh(unit.movement.destination, position, SQUAD_RANGE))
                    {                       
                        unit.MoveTo(position + unitsOffsets[i % unitsOffsets.Length] * UNIT_OFFSET);
                    }
                }
                else if (Utils.IsRangeHigh(position, unit.movement.destination, SQUAD_RANGE))
                {
                    unit.MoveTo(position + unitsOffsets[i % unitsOffsets.Length] * UNIT_OFFSET);
                }
            }
        }
    }

    /// <summary>
    /// Subscribes to the unit's events; RemoveUnit undoes both subscriptions.
    /// </summary>
    public void AddUnit(Unit unit)
    {
        unit.onDestroyed += OnUnitDestroyed;
        unit.onHit += OnUnitHit;
        units.Add(unit);
    }

    /// <summary>
    /// Removing the last unit raises onSquadDestroyed. Otherwise, if no remaining unit passes the
    /// SQUAD_RANGE check against `position`, the point snaps to the unit nearest it.
    /// </summary>
    public void RemoveUnit(Unit unit)
    {
        unit.onDestroyed -= OnUnitDestroyed;
        unit.onHit -= OnUnitHit;
        units.Remove(unit);
        if (units.Count == 0)
        {
            if (onSquadDestroyed != null)
                onSquadDestroyed(this);
        }
        else
        {
            for (int i = 0; i < units.Count; i++)
                if (Utils.IsRangeLow(units[i].position, position, SQUAD_RANGE))
                    return;

            position = GetSquadLocation();
        }
    }

    /// <summary>
    /// Always takes index 0 until the source list is empty; the source raises its own
    /// onSquadDestroyed when its last unit leaves.
    /// </summary>
    public void Merdge(AISquad squad)
    {
        while (squad.units.Count > 0)
        {
            Unit unit = squad.units[0];
            squad.RemoveUnit(unit);
            AddUnit(unit);
        }
    }

    public void Release()
    {
        position = GetSquadLocation();
    }

    /// <summary>
    /// Counts hits; UpdatedBehaviour reads this count and resets it to 0.
    /// </summary>
    private void OnUnitHit(Target target, Damage damage)
    {
        ((Unit)target).mark++;
    }

    private void OnUnitDestroyed(Target target)
    {
        this.RemoveUnit((Unit)target);
    }

    /// <summary>
    /// Compares squared distances to avoid square roots. With no units it returns `position`
    /// unchanged; for example, units 3 and 1 away give the second unit's position.
    /// </summary>
    private Vector3 GetSquadLocation()
    {
        Vector3 location = this.position;
        float minSqrDistance = float.PositiveInfinity;
        for (int i = 0; i < units.Count; i++)
        {
            float sqrDistance = (units[i].position - this.position).sqrMagnitude;
            if (sqrDistance < minSqrDistance)
            {
                minSqrDistance = sqrDistance;
                location = units[i].position;
            }
        }
        return location;
    }

    /// <summary>
    /// Places the unit on the line from the target through the unit, at weapon range minus target
    /// bound: with range 5 and bound 1, a unit 2 away is pushed out to 4. It keeps the unit's
    /// position if the new point overlaps the bound of any squad member, including the unit itself.
    /// </summary>
    private Vector3 GetOptimalAttackPoint(Unit unit, Target target, List<Target> targets)
    {
        Vector3 attackPoint = unit.position;
        float range = unit.weapon.range - target.bound;
        if (Utils.IsRangeLow(attackPoint, target.position, range))
        {
            attackPoint = target.position + (attackPoint - target.position).normalized * range;
            for (int i = 0; i < units.Count; i++)
            {
                Unit other = units[i];
                if (Utils.IsRangeLow(attackPoint, other.position, other.bound))
                    return unit.position;
            }
        }
        return attackPoint;
    }

    /// <summary>
    /// Adds the vectors pointing away from each target that can damage this unit's type and whose
    /// attackRange covers it. The unit then moves that way by the longest such range. Threats at
    /// (-2,0,0) and (0,0,-2) with ranges 3 and 5 give (1,0,1)/√2 × 5. With no threats, or with
    /// threats that cancel out, the unit stays put.
    /// </summary>
    private Vector3 GetOprimalSafePoint(Unit unit, List<Target> targets)
    {
        Vector3 safePos = unit.position;
        Vector3 fleeDirection = Vector3.zero;
        float longestAttackRange = 0f;
        for (int i = 0; i < targets.Count; i++)
        {
            Target target = targets[i];
            if (unit.type == Target.Type.Ground)
            {
                if (target.groundDPS > 0f && Utils.IsRangeLow(unit.position, target.position, target.attackRange))
                {
                    fleeDirection += unit.position - target.position;
                    if (target.attackRange > longestAttackRange)
                        longestAttackRange = target.attackRange;
                }
            }
            else
            {
                if (target.airDPS > 0f && Utils.IsRangeLow(unit.position, target.position, target.attackRange))
                {
                    fleeDirection += unit.position - target.position;
                    if (target.attackRange > longestAttackRange)
                        longestAttackRange = target.attackRange;
                }
            }
        }

        if (fleeDirection == Vector3.zero)
            return safePos;
        else
            return safePos + fleeDirection.normalized * longestAttackRange;
    }

    /// <summary>
    /// Computes healthRate as the mean unit health and sets inBattle if any unit has a target.
    /// Progress is the fraction of units near `position`, and concentration is the fraction near
    /// the centroid; for example, 3 of 4 units gives 0.75.
    /// </summary>
    private void UpdateInfos()
    {
        Vector3 totalPos = Vector3.zero;
        healthRate = 0f;
        inBattle = false;
        progress = 0f;

        int amount = units.Count;
        for (int i = 0; i < amount; i++)
        {
            Unit unit = units[i];
            healthRate += unit.heathRate / amount;
            inBattle = inBattle || unit.controller.target != null;
            totalPos += unit.position;

            if (Utils.IsRangeLow(unit.position, position, SQUAD_RANGE))
                progress += 1f / amount;
        }

        location = totalPos / units.Count;

        concenration = 0f;
        for (int i = 0; i < amount; i++)
        {
            if (Utils.IsRangeLow(units[i].position, location, SQUAD_RANGE))
                concenration += 1f / amount;
        }
    }    

    /// <summary>
    /// Adds only within lowRange and removes only beyond highRange; a target between the two keeps
    /// its current membership.
    /// </summary>
    private void CheckEnemies(Vector3 point, float lowRange, float highRange)
    {
        for (int i = 0; i < module.faction.targets.Count; i++)
        {
            Target target = module.faction.targets[i];
            if (targets.Contains(target))
            {
                if (Utils.IsRangeHigh(target.position, point, highRange))
                    RemoveTarget(target);
            }
            else
            {
                if (Utils.IsRangeLow(target.position, point, lowRange))
                    AddTarget(target);
            }
        }
    }

    /// <summary>
    /// Subscribes before notifying so that a destroyed target is removed from `targets`.
    /// </summary>
    private void AddTarget(Target target)
    {
        target.onDestroyed += OnTargetDestroyed;
        targets.Add(target);
        if (onEnemyDetected != null)
            onEnemyDetected(this, target);
    }

    private void OnTargetDestroyed(Target target)
    {
        this.RemoveTarget(target);
    }

    private void RemoveTarget(Target target)
    {
        target.onDestroyed -= OnTargetDestroyed;
        targets.Remove(target);
    }

    private void OnDrawGizmosSelected()
    {
        if (units != null)
        {
            Gizmos.color = Color.green;
            for (int i = 0; i < units.Count; i++)
                Gizmos.DrawWireSphere(units[i].position, units[i].bound);
        }      
    }

    /// <summary>
    /// Targets with higher attackPriority come first. Ties go to the lower score, which is distance
    /// / VISION_RANGE, plus 0.5 for non-air targets, plus health. A ground target at 4 with health
    /// 0.5 scores 1.5, so it beats an air target at 8 with health 1, which scores 2.
    /// </summary>
    private class TargetPriorityComparer : Comparer<Target>
    {
        public Vector3 point;
        public bool typePriority;
        public bool healthPriority;

        public TargetPriorityComparer()
        {

        }

        public void SetParams(Vector3 point, bool typePriority = true, bool healthPriority = true)
        {
            this.point = point;
            this.typePriority = typePriority;
            this.healthPriority = healthPriority;
        }

        public override int Compare(Target a, Target b)
        {
            if (a.attackPriority == b.attackPriority)
            {
                float aSum = Vector3.Distance(a.position, point) / VISION_RANGE;
                float bSum = Vector3.Distance(b.position, point) / VISION_RANGE;

                if (typePriority)
                {
                    aSum += a.type == Target.Type.Air ? 0f : 1f / 2f;
                    bSum += b.type == Target.Type.Air ? 0f : 1f / 2f;
                }                

                if (healthPriority)
                {
                    aSum += a.heathRate;
                    bSum += b.heathRate;
                }

                return aSum == bSum ? 0 : aSum < bSum ? -1 : 1;
            }
            return a.attackPriority > b.attackPriority ? -1 : 1;
        }
    }

    /// <summary>
    /// Sorts squads nearest-first by squared distance; `point` must be set before Sort.
    /// </summary>
    public class DistanceComparer : Comparer<AISquad>
    {
        public Vector3 point;

        public DistanceComparer()
        {

        }

        public override int Compare(AISquad a, AISquad b)
        {
            float aMag = (point - a.position).sqrMagnitude;
            float bMag = (point - b.position).sqrMagnitude;
            return aMag == bMag ? 0 : aMag < bMag ? -1 : 1;
        }
    }
}
