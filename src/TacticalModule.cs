/*
 * Groups the faction's units into squads of one type with at most four units each, and tracks a
 * zone for every map key point that is marked by whether enemies are near it. Each UpdateModule
 * call does one step of a round-robin cycle. The first step refreshes the zone markers, pulls
 * squads into defence, then plans passive or aggressive moves, and each later step updates one
 * active squad's own behaviour. Init must run first: it builds the zones, sorts control points and
 * zones by ground path length from the main point, and subscribes to new faction elements and main
 * point changes. Planning writes each squad's mode and target position directly, and the zones
 * hand out per-squad reserved spots.
 */
using System.Collections.Generic;
using UnityEngine;

public class TacticalModule : AIModule
{
    /// <summary>
    /// Used only in GetDefenceZone: when intensity is above 0.5, a zone counts for defence only if
    /// it is at or next to one of the faction's own control points that has structures.
    /// </summary>
    private const float PASSIVE_INTENSITY = 0.5f;
    /// <summary>
    /// Passed to each new squad's Init, and used as the fill limit: a unit starts a new squad when
    /// every squad of its type already has four units.
    /// </summary>
    private const int MAX_SQUAD_SIZE = 4;
    /// <summary>
    /// With the next constant, sets the battle chance thresholds, lerped by caution. The lerp
    /// direction differs between call sites, so at caution 0.4 the threshold is 0.1 in one place
    /// and 0.15 in another.
    /// </summary>
    private const float MIN_EFFECTIVITY = 0.0f;
    private const float MAX_EFFECTIVITY = 0.25f;
    /// <summary>
    /// Progress and concentration thresholds are Lerp(0.75, 0.5, intensity), so higher intensity
    /// lets squads move sooner, for example 0.625 at intensity 0.5.
    /// </summary>
    private const float MIN_CONCENRATION = 0.5f;
    private const float MAX_CONCENRATION = 0.75f;
    /// <summary>
    /// Staffing thresholds are Lerp(1.0, 0.2, intensity): 0.6 at intensity 0.5, so a squad at 60%
    /// staffing or less is not yet allowed to attack.
    /// </summary>
    private const float MIN_STAFFING = 0.2f;
    private const float MAX_STAFFING = 1.0f;
    /// <summary>
    /// Health thresholds are Lerp(0.25, 0.75, caution): at caution 0.5 a squad whose health rate is
    /// below 0.5 counts as unsafe.
    /// </summary>
    private const float MIN_SAFE_RATE = 0.25f;
    private const float MAX_SAFE_RATE = 0.75f;
    /// <summary>
    /// Radius of a zone whose key point has no control point; zones with a control point use that
    /// point's vision range instead.
    /// </summary>
    private const float ZONE_RANGE = 5f;
    private const float MAX_RANGE = 100f;

    private const float DISTANCE_EFFECTIVITY = 0.5f;

    /// <summary>
    /// Picks which planning routine runs on the planning step of UpdateModule.
    /// </summary>
    public enum Mode
    {
        Passive,
        Aggressive
    }

    public Mode mode;

    //squads
    private List<AISquad> squads;
    /// <summary>
    /// activeSquads holds the squads that have received a unit and have not been reported destroyed
    /// since then. squads keeps every squad ever created, so an emptied squad can be refilled.
    /// </summary>
    private List<AISquad> activeSquads;
    /// <summary>
    /// Scratch list that UpdateDefenceLogic clears and refills on each use instead of allocating a
    /// new one.
    /// </summary>
    private List<AISquad> sortedSquadsList = new List<AISquad>();
    /// <summary>
    /// Subset of activeSquads assigned to defence; the passive and aggressive routines skip these
    /// squads, so only the defence logic steers them.
    /// </summary>
    private List<AISquad> defenceSquads;

    /// <summary>
    /// Copy of the map's control points, sorted by ground path length from the main key point.
    /// Scans that keep the first best candidate therefore prefer points nearer the main point.
    /// </summary>
    private List<ControlPoint> controlPoints;

    /// <summary>
    /// Kept as a field so OnMainPointUpdated can re-sort with the same comparer after changing its
    /// point.
    /// </summary>
    private ControlPointsComparer pointsDistanceComparer;
    /// <summary>
    /// One zone per key point, nearest to the main point first, so GetDefenceZone returns the
    /// nearest matching zone.
    /// </summary>
    private List<BattleZone> zones;
    private BattleZone.DistanceComparer zoneDistanceComparer;
    /// <summary>
    /// Lookup from key point to zone. Indexing with a key point missing from map.keyPoints throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<KeyPoint, BattleZone> zonesMap;

    private AISquad.DistanceComparer squadDistanceComparer = new AISquad.DistanceComparer();

    private Map map;
    /// <summary>
    /// defenceZone persists between planning steps so GetDefenceZone can fall back to it while it
    /// still has enemies. mainZone is the target of the retreat and rally paths, and attackZone is
    /// kept until its control point is gone or allied.
    /// </summary>
    private BattleZone defenceZone;
    private BattleZone mainZone;
    private BattleZone attackZone;
    
    /// <summary>
    /// Position in the cycle of activeSquads.Count + 1 steps; 0 is the planning step.
    /// </summary>
    private int actionId;

    public override void Init(AIController controller)
    {
        base.Init(controller);

        squads = new List<AISquad>();
        activeSquads = new List<AISquad>();
        defenceSquads = new List<AISquad>();
        zones = new List<BattleZone>();
        zonesMap = new Dictionary<KeyPoint, BattleZone>();

        map = Map.Find();

        controller.onMainPointUpdated += OnMainPointUpdated;

        // Copying into a new list lets the sort reorder it without touching the map's own array.
        controlPoints = new List<ControlPoint>(map.controlPoints);
        pointsDistanceComparer = new ControlPointsComparer();
        pointsDistanceComparer.map = map;
        pointsDistanceComparer.point = map.GetKeyPoint(controller.mainPoint);
        controlPoints.Sort(pointsDistanceComparer);

        // Dictionary.Add throws if map.keyPoints lists the same key point twice.
        for (int i = 0; i < map.keyPoints.Length; i++)
        {
            KeyPoint key = map.keyPoints[i];

            BattleZone newZone = new BattleZone(key);
            zones.Add(newZone);
            zonesMap.Add(key, newZone);
        }

        // From here on, every unit added to the faction is routed into a squad by OnElementAdded.
        faction.onElementAdded += OnElementAdded;

        KeyPoint mainKeyPoint = map.GetKeyPoint(controller.mainPoint);
        zoneDistanceComparer = new BattleZone.DistanceComparer();
        zoneDistanceComparer.basePoint = map.GetKeyPoint(controller.mainPoint);
        zones.Sort(zoneDistanceComparer);

        // The Checked mark lasts only until the first UpdateBattleMap, which sets every zone to
        // Enemies or Unknown.
        mainZone = zonesMap[mainKeyPoint];
        mainZone.marker = BattleZone.Marker.Checked;
    }

    /// <summary>
    /// Re-sorts both ordered lists around the new main key point and switches mainZone, which moves
    /// where GetSafeZone and GetRallyZone lead squads. Unlike Init, it does not mark the new main
    /// zone Checked.
    /// </summary>
    private void OnMainPointUpdated(AIController controller, ControlPoint controlPoint)
    {
        KeyPoint mainKeyPoint = map.GetKeyPoint(controlPoint);
        pointsDistanceComparer.point = mainKeyPoint;
        controlPoints.Sort(pointsDistanceComparer);
        zoneDistanceComparer.basePoint = mainKeyPoint;
        zones.Sort(zoneDistanceComparer);
        mainZone = zonesMap[mainKeyPoint];
    }

    /// <summary>
    /// Returns true when the cycle has wrapped back to the planning step. With 3 active squads the
    /// cycle has 4 steps: actionId 0 plans and becomes 1, actionIds 1, 2 and 3 update squads 0, 1
    /// and 2, and the last step sets actionId to 0 and returns true. With no active squads, each
    /// call only refreshes the battle map and returns true.
    /// </summary>
    public override bool UpdateModule()
    {
        int count = activeSquads.Count;
        if (count > 0)
        {
            if (actionId == 0)
            {
                UpdateBattleMap();
                UpdateDefenceLogic();
                if (mode == Mode.Passive)
                    UpdatePassiveLogic();
                else
                    UpdateAgressiveLogic();
            }
            else
            {
                // The modulo keeps the index valid if squads were removed since actionId was set:
                // with actionId 3 and only 2 squads left, squad 0 is updated.
                int squadIndex = (actionId - 1) % count;
                activeSquads[squadIndex].UpdatedBehaviour();
            }
            // Recomputed with the current count. Continuing that example, (3 + 1) % 3 gives 1, so
            // the next call updates squad 0 again rather than planning.
            actionId = (actionId + 1) % (1 + count);
        }
        else
        {
            UpdateBattleMap();
            actionId = 0;
        }
        return actionId == 0;
    }

    public override float GetEffectivity()
    {
        // Pits every active squad against all targets currently tracked by the controller.
        return data.GetBattleChance(activeSquads, controller.targets);
    }

    /// <summary>
    /// Gathers the targets around enemy-marked zones where the faction holds influence and turns
    /// the squads' battle chance against them into an invasion chance. For example, a battle chance
    /// of 0.6 gives 1 - 1.6 / 2 = 0.2, so a stronger position yields a lower invasion chance. With
    /// no such zones the target list is empty.
    /// </summary>
    public float GetInvasionChance()
    {
        List<Target> targets = new List<Target>();

        for (int i = 0; i < zones.Count; i++)
        {
            BattleZone zone = zones[i];
            if (zone.marker == BattleZone.Marker.Enemies)
            {
                if (zone.point.GetFactionInfluence(faction))
                    targets.AddRange(controller.GetTargets(zone.position, zone.range));
            }
        }

        return 1f - (data.GetBattleChance(activeSquads, targets) + 1f) / 2f;
    }

    #region ADDING SQUADS

    /// <summary>
    /// Only Unit targets join squads; other element types are ignored.
    /// </summary>
    private void OnElementAdded(Faction faction, Target target)
    {
        Unit unit = target as Unit;

        if (unit != null)
            AddUnitToSquad(unit);
    }

    /// <summary>
    /// Puts the unit in the first squad of its type that has fewer than four units, or else creates
    /// a new squad at the unit's position. A reused squad that had emptied out is first moved to
    /// the new unit, and the squad is added to activeSquads again if it had been dropped after
    /// being destroyed.
    /// </summary>
    private void AddUnitToSquad(Unit unit)
    {
        AISquad squad = null;
        for (int i = 0; i < squads.Count; i++)
        {
            if (squads[i].type == unit.type)
            {
                if (squads[i].unitsCount < MAX_SQUAD_SIZE)
                {
                    squad = squads[i];
                    break;
                }
            }
        }

        if (squad == null)
        {
            // squads.Count is the index the new squad will have once it is added to squads below.
            squad = AISquad.Instantiate(squads.Count);
            squad.Init(this, MAX_SQUAD_SIZE, unit.type);
            squad.onEnemyDetected += OnSquadEnemyDetected;
            squad.onSquadDestroyed += OnSquadDestroyed;
            squad.position = unit.position;
            squads.Add(squad);
        }
        else if (squad.unitsCount == 0)
        {
            squad.position = unit.position;
        }
        
        squad.AddUnit(unit);

        // The Contains check prevents a squad from being listed twice when it gains its second,
        // third or fourth unit.
        if (!activeSquads.Contains(squad))
            activeSquads.Add(squad);
    }

    /// <summary>
    /// Removes the squad from planning and defence but leaves it in squads, so AddUnitToSquad can
    /// refill it later.
    /// </summary>
    private void OnSquadDestroyed(AISquad squad)
    {
        if (activeSquads.Contains(squad))
            activeSquads.Remove(squad);

        if (defenceSquads.Contains(squad))
            defenceSquads.Remove(squad);
    }

    /// <summary>
    /// Detections by any squad are shared through the controller's target list.
    /// </summary>
    private void OnSquadEnemyDetected(AISquad squad, Target target)
    {
        controller.AddTarget(target);
    }

    #endregion

    #region AGGRESIVE LOGIC
    /// <summary>
    /// Chooses a new attack zone when there is none, when its key point has no control point, or
    /// when that point has become allied. Squads not on defence that are in battle switch mode by
    /// health. Idle squads whose progress is high enough step toward the attack zone. If no enemy
    /// control point exists, no squad is moved.
    /// </summary>
    private void UpdateAgressiveLogic()
    {
        if (attackZone == null || attackZone.point.controlPoint == null || faction.IsAlly(attackZone.point.controlPoint.faction))
        {
            attackZone = GetAttackZone();
        }

        if (attackZone != null)
        {
            for (int i = 0; i < activeSquads.Count; i++)
            {
                AISquad squad = activeSquads[i];
                if (!defenceSquads.Contains(squad))
                {
                    if (squad.inBattle)
                    {
                        // At caution 0.5 the limit is 0.5, so a squad at 40% health disengages
                        // into passive mode.
                        if (squad.healthRate < Mathf.Lerp(MIN_SAFE_RATE, MAX_SAFE_RATE, controller.caution))
                        {
                            squad.mode = AISquad.Mode.Passive;
                        }
                        else
                        {
                            squad.mode = AISquad.Mode.Aggressive;
                        }
                    }
                    else if (squad.progress > Mathf.Lerp(MAX_CONCENRATION, MIN_CONCENRATION, intensity))
                    {
                        // Reached only when progress exceeds Lerp(0.75, 0.5, intensity), for
                        // example 0.625 at intensity 0.5. The squad's key point is looked up for
                        // its own movement type.
                        KeyPoint keyPoint = map.GetKeyPoint(squad.position, squad.type);

                        KeyPoint.KeyPath path = keyPoint.GetPath(attackZone.point, squad.type);

                        KeyPoint nextPoint = path != null ? path.GetNextPoint() : null;

                        // The squad advances one key point along the path per planning tick. A
                        // null next point, or no path of its type, means there is no step to take.
                        if (nextPoint != null)
                            squad.position = zonesMap[nextPoint].GetLocation(squad);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks the enemy control point worth the most: 1 if it has a mineral point, otherwise 0. The
    /// strict comparison keeps the first candidate on ties, and the list is sorted nearest first.
    /// For example, a near enemy point without minerals (0) is replaced by a farther one with
    /// minerals (1). Returns null when no control point belongs to an enemy.
    /// </summary>
    private BattleZone GetAttackZone()
    {
        BattleZone attackZone = null;
        int maxPriority = -1;

        for (int i = 0; i < controlPoints.Count; i++)
        {
            ControlPoint controlPoint = controlPoints[i];
            if (faction.IsEnemy(controlPoint.faction))
            {
                int priority = controlPoint.mineralPoint != null ? 1 : 0;
                if (priority > maxPriority)
                {
                    maxPriority = priority;
                    attackZone = zonesMap[map.GetKeyPoint(controlPoint)];
                }
            }
        }

        return attackZone;
    }


    #endregion

    #region PASSIVE LOGIC
    /// <summary>
    /// Air squads try raiding first and fall back to guarding when UpdateMarauderLogic reports it
    /// did nothing; other squads only guard.
    /// </summary>
    private void UpdatePassiveLogic()
    {
        for (int i = 0; i < activeSquads.Count; i++)
        {
            AISquad squad = activeSquads[i];
            if (!defenceSquads.Contains(squad))
            {
                if (squad.type == Target.Type.Air)
                {
                    if (!UpdateMarauderLogic(squad))
                        UpdateGuardianLogic(squad);
                }
                else
                    UpdateGuardianLogic(squad);
            }
        }
    }

    /// <summary>
    /// In an effective fight, the squad stays aggressive while its chance beats Lerp(0.25, 0,
    /// caution), otherwise it turns passive and retreats if hurt. When idle with enough progress, a
    /// squad on an empty or allied point heads for the neutral or enemy control point with the
    /// fewest enemy zones on its path. A squad on a neutral or enemy control point holds that
    /// point's zone.
    /// </summary>
    private void UpdateGuardianLogic(AISquad squad)
    {
        if (squad.inBattle && data.IsSquadEffective(squad, squad.targets))
        {
            float chance = data.GetBattleChance(squad, squad.targets);
            // Here higher caution lowers the bar: caution 0 needs a chance above 0.25, caution 1
            // needs only above 0.
            if (chance > Mathf.Lerp(MAX_EFFECTIVITY, MIN_EFFECTIVITY, controller.caution))
            {
                squad.mode = AISquad.Mode.Aggressive;
            }
            else
            {
                squad.mode = AISquad.Mode.Passive;

                if (squad.healthRate < Mathf.Lerp(MIN_SAFE_RATE, MAX_SAFE_RATE, controller.caution))
                {
                    KeyPoint keyPoint = map.GetKeyPoint(squad.position, squad.type);
                    squad.position = GetSafeZone(squad, keyPoint).GetLocation(squad);
                }
            }
        }
        else if (squad.progress > Mathf.Lerp(MAX_CONCENRATION, MIN_CONCENRATION, intensity))
        {
            KeyPoint keyPoint = map.GetKeyPoint(squad.position, squad.type);
            ControlPoint controlPoint = keyPoint.controlPoint;

            // && binds tighter than ||, so the else branch covers a control point that is neutral
            // or not allied.
            if (controlPoint == null || controlPoint.faction != null && faction.IsAlly(controlPoint.faction))
            {
                ControlPoint nextControlPoint = GetNextControlPoint(squad);
                if (nextControlPoint != null)
                {
                    BattleZone battleZone = zonesMap[map.GetKeyPoint(nextControlPoint)];
                    if (battleZone.marker == BattleZone.Marker.Enemies)
                    {
                        // A squad that is not staffed enough waits at a rally zone short of the
                        // enemies instead of attacking.
                        if (squad.staffing > Mathf.Lerp(MAX_STAFFING, MIN_STAFFING, intensity))
                        {
                            List<Target> targets = controller.GetTargets(battleZone.position, nextControlPoint.vistionRange);
                            float chance = data.GetBattleChance(squad, targets);
                            // Here higher caution raises the bar: caution 0 needs a chance above
                            // 0, caution 1 needs above 0.25. If the chance falls short, the
                            // squad's position is left unchanged.
                            if (chance > Mathf.Lerp(MIN_EFFECTIVITY, MAX_EFFECTIVITY, controller.caution))
                            {
                                squad.position = battleZone.GetLocation(squad);
                            }
                        }
                        else
                        {
                            squad.position = GetRallyZone(squad, battleZone.point).GetLocation(squad);
                        }
                    }
                    else
                    {
                        // With no enemies marked there, the squad is sent to the zone centre
                        // rather than a reserved spot.
                        squad.position = battleZone.position;
                    }
                }
            }
            else
            {
                // The squad is on a neutral or enemy control point, so it takes a reserved spot in
                // that point's zone.
                BattleZone battleZone = zonesMap[map.GetKeyPoint(controlPoint)];
                squad.position = battleZone.GetLocation(squad);
            }
        }
    }

    /// <summary>
    /// Returns true when it has handled the squad: always while in battle, otherwise only when a
    /// raid step was found. Unlike the guardian, a retreating raider goes to the safe zone's
    /// centre.
    /// </summary>
    private bool UpdateMarauderLogic(AISquad squad)
    {
        if (squad.inBattle)
        {
            float chance = data.GetBattleChance(squad, squad.targets);
            if (chance > Mathf.Lerp(MAX_EFFECTIVITY, MIN_EFFECTIVITY, controller.caution))
            {
                squad.mode = AISquad.Mode.Aggressive;
            }
            else
            {
                squad.mode = AISquad.Mode.Passive;

                if (squad.healthRate < Mathf.Lerp(MIN_SAFE_RATE, MAX_SAFE_RATE, controller.caution))
                {
                    KeyPoint keyPoint = map.GetKeyPoint(squad.position, squad.type);
                    squad.position = GetSafeZone(squad, keyPoint).position;
                }
            }
            return true;
        }
        else if (squad.progress > Mathf.Lerp(MAX_CONCENRATION, MIN_CONCENRATION, intensity)
            && squad.staffing > Mathf.Lerp(MAX_STAFFING, MIN_STAFFING, intensity))
        {
            // Raids need both enough progress and enough staffing, with thresholds lerped by
            // intensity.
            KeyPoint keyPoint = GetNextMarauderPoint(squad);
            if (keyPoint != null)
            {
                squad.position = keyPoint.position;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Picks the enemy control point with the highest structure priority, taking the nearest one on
    /// ties. Starting from negative infinity means any enemy point qualifies, even one whose
    /// priority is negative. Returns that key point if the squad is already there, otherwise the
    /// next point on the path with the fewest enemy zones, or null.
    /// </summary>
    private KeyPoint GetNextMarauderPoint(AISquad squad)
    {
        ControlPoint attackControlPoint = null;
        float maxPriority = float.NegativeInfinity;
        for (int i = 0; i < controlPoints.Count; i++)
        {
            ControlPoint controlPoint = controlPoints[i];
            if (faction.IsEnemy(controlPoint.faction))
            {
                float priority = GetControlPointMarauderPriority(controlPoint);
                if (priority > maxPriority)
                {
                    maxPriority = priority;
                    attackControlPoint = controlPoint;
                }
            }
        }

        if (attackControlPoint != null)
        {
            KeyPoint keyPoint = map.GetKeyPoint(attackControlPoint);

            if (map.GetKeyPoint(squad.position, squad.type) == keyPoint)
            {
                return keyPoint;
            }
            else
            {
                KeyPoint.KeyPath path = GetSafePath(squad, keyPoint);
                if (path != null)
                {
                    return path.GetNextPoint();
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Counts the enemy-marked zones along each candidate path from the squad's location and keeps
    /// the first path with the lowest count. Returns null if GetPaths yields no paths.
    /// </summary>
    private KeyPoint.KeyPath GetSafePath(AISquad squad, KeyPoint keyPoint)
    {
        KeyPoint.KeyPath optimalPath = null;
        int optimalDangerCount = int.MaxValue;

        KeyPoint startPoint = map.GetKeyPoint(squad.location, squad.type);
        List<KeyPoint.KeyPath> paths = startPoint.GetPaths(keyPoint);
        for (int i = 0; i < paths.Count; i++)
        {
            KeyPoint.KeyPath path = paths[i];
            // Ground squads only consider ground paths, while air squads may use any
            // path. The result can be null if no path qualifies.
            if (squad.type == Target.Type.Air || path.type == Target.Type.Ground)
            {
                int dangerCount = 0;

                for (int j = 0; j < path.points.Count; j++)
                {
                    if (zonesMap[path.points[j]].marker == BattleZone.Marker.Enemies)
                    {
                        dangerCount++;
                    }
                }

                if (dangerCount < optimalDangerCount)
                {
                    optimalDangerCount = dangerCount;
                    optimalPath = path;
                }
            }
        }

        return optimalPath;
    }

    /// <summary>
    /// Scores a control point by its built platforms: +2 per refinery, -1 per turret, +1 per other
    /// structure, and 0 for an empty platform. For example, one refinery, two turrets and one depot
    /// give 2 - 2 + 1 = 1.
    /// </summary>
    private float GetControlPointMarauderPriority(ControlPoint controlPoint)
    {
        float priority = 0;
        for (int i = 0; i < controlPoint.platforms.Length; i++)
        {
            Structure structure = controlPoint.platforms[i].structure;
            if (structure != null)
            {
                if (structure as Refinery != null)
                    priority += 2;
                else
                if (structure as Turret != null)
                    priority += -1;
                else
                    priority += 1;
            }
        }
        return priority;
    }

    /// <summary>
    /// Walks the path from keyPoint toward the main zone in order and returns the first zone
    /// without enemies. Once an enemy zone has been passed, a later zone qualifies only if
    /// Utils.IsRangeHigh holds between it and the last enemy zone for the squad's vision. With no
    /// path or no qualifying zone, it returns keyPoint's own zone.
    /// </summary>
    private BattleZone GetRallyZone(AISquad squad, KeyPoint keyPoint)
    {
        BattleZone rallyZone = zonesMap[keyPoint];
        KeyPoint.KeyPath path = keyPoint.GetPath(mainZone.point, squad.type);
        BattleZone lastDangerZone = null;
        if (path != null)
        {
            for (int i = 0; i < path.points.Count; i++)
            {
                BattleZone zone = zonesMap[path.points[i]];
                if (zone.marker != BattleZone.Marker.Enemies)
                {
                    if (lastDangerZone == null || Utils.IsRangeHigh(lastDangerZone.position, zone.position, squad.vision))
                    {
                        return zone;
                    }
                }
                else
                {
                    lastDangerZone = zone;
                }
            }
        }
        return rallyZone;
    }

    /// <summary>
    /// Returns the first zone without enemies along the path from keyPoint toward the main zone. If
    /// there is none, it returns keyPoint's own zone, even if that zone has enemies.
    /// </summary>
    private BattleZone GetSafeZone(AISquad squad, KeyPoint keyPoint)
    {
        BattleZone safeZone = zonesMap[keyPoint];
        KeyPoint.KeyPath path = keyPoint.GetPath(mainZone.point, squad.type);
        if (path != null)
        {
            for (int i = 0; i < path.points.Count; i++)
            {
                BattleZone zone = zonesMap[path.points[i]];
                if (zone.marker != BattleZone.Marker.Enemies)
                {
                    return zone;
                }
            }
        }
        return safeZone;
    }

    /// <summary>
    /// Considers neutral control points and those whose faction is in faction.enemies. It logs and
    /// skips any point that has no path of the squad's type, then keeps the point whose path
    /// crosses the fewest enemy zones. Ties go to the earlier point in controlPoints, which is
    /// sorted by distance from the main point, not from the squad.
    /// </summary>
    private ControlPoint GetNextControlPoint(AISquad squad)
    {
        ControlPoint nextControlPoint = null;
        KeyPoint squadPoint = map.GetKeyPoint(squad.position, squad.type);
        int optimalDangerCount = int.MaxValue;
        for (int i = 0; i < controlPoints.Count; i++)
        {
            ControlPoint controlPoint = controlPoints[i];
            if (controlPoint.faction == null || faction.enemies.Contains(controlPoint.faction))
            {
                KeyPoint.KeyPath path = squadPoint.GetPath(map.GetKeyPoint(controlPoint), squad.type);
                int dangerCount = 0;
                if (path == null)
                {
                    Debug.Log(squadPoint.name + " -> " + map.GetKeyPoint(controlPoint).name);
                    continue;
                }
                for (int j = 0; j < path.points.Count; j++)
                {
                    if (zonesMap[path.points[j]].marker == BattleZone.Marker.Enemies)
                    {
                        dangerCount++;
                    }
                }
                if (dangerCount < optimalDangerCount)
                {
                    optimalDangerCount = dangerCount;
                    nextControlPoint = controlPoint;
                }
            }
        }
        return nextControlPoint;
    }

    /// <summary>
    /// Orders control points by their mean path length, for the set movement type, to the key
    /// points given in SetParams. With no key points every distance is positive infinity, so all
    /// points compare equal.
    /// </summary>
    private class AdvancedControlPointsComparer : Comparer<ControlPoint>
    {
        public Target.Type type;
        private Map map;
        public List<KeyPoint> points = new List<KeyPoint>();

        public AdvancedControlPointsComparer(Map map)
        {
            this.map = map;
        }

        /// <summary>
        /// Clears the old key points, so each call fully replaces the set.
        /// </summary>
        public void SetParams(Target.Type type, params KeyPoint[] points)
        {
            this.type = type;
            this.points.Clear();
            this.points.AddRange(points);
        }

        public override int Compare(ControlPoint a, ControlPoint b)
        {
            float distA = GetDistance(map.GetKeyPoint(a));
            float distB = GetDistance(map.GetKeyPoint(b));
            return distA == distB ? 0 : distA < distB ? -1 : 1;
        }

        private float GetDistance(KeyPoint point)
        {
            float totalDist = 0;
            for (int i = 0; i < points.Count; i++)
            {
                totalDist += point.GetPathLength(points[i], type);
            }

            return points.Count > 0 ? totalDist / points.Count : float.PositiveInfinity;
        }
    }

    #region UTILITY

    /// <summary>
    /// Orders control points by ascending ground path length from the key point set in point, using
    /// the map to look up each control point's key point.
    /// </summary>
    private class ControlPointsComparer : Comparer<ControlPoint>
    {
        public KeyPoint point;
        public Map map;

        public override int Compare(ControlPoint a, ControlPoint b)
        {
            if (a == point || b == point)
                return a == point ? -1 : 1;

            KeyPoint aKey = map.GetKeyPoint(a);
            KeyPoint bKey = map.GetKeyPoint(b);

            float aDist = point.GetPathLength(aKey, Target.Type.Ground);
            float bDist = point.GetPathLength(bKey, Target.Type.Ground);
            return aDist == bDist ? 0 : aDist < bDist ? -1 : 1;
        }
    }

    /// <summary>
    /// Returns the squad with the highest individual battle chance against the targets, keeping the
    /// earliest on ties, or null for an empty list.
    /// </summary>
    private AISquad GetOptimalSquad(List<AISquad> squads, List<Target> targets)
    {
        AISquad optimalSquad = null;
        float optimalChance = float.NegativeInfinity;
        for (int i = 0; i < squads.Count; i++)
        {
            AISquad squad = squads[i];
            float chance = data.GetBattleChance(squad, targets);
            if (chance > optimalChance)
            {
                optimalChance = chance;
                optimalSquad = squad;
            }
        }
        return optimalSquad;
    }

    /// <summary>
    /// A key point plus the AI's current knowledge of it, as a marker, and the spots it has handed
    /// out to squads.
    /// </summary>
    private class BattleZone
    {
        private const float SQUAD_OFFSET = 2f;

        public enum Marker
        {
            Unknown,
            Checked,
            Enemies
        }

        public KeyPoint point;
        public Marker marker;

        public Dictionary<AISquad, Vector3> reservedLocations = new Dictionary<AISquad, Vector3>();

        /// <summary>
        /// A zone with a control point uses that point's vision range; any other zone uses
        /// ZONE_RANGE (5).
        /// </summary>
        public float range
        {
            get
            {
                return point.controlPoint != null ? point.controlPoint.vistionRange : ZONE_RANGE;
            }
        }

        public Target.Type type
        {
            get
            {
                return point.type;
            }
        }

        public Vector3 position
        {
            get
            {
                return point.position;
            }
        }

        /// <summary>
        /// Four spots two units from the point, one in each compass direction, handed out in this
        /// order.
        /// </summary>
        private readonly Vector3[] squadsOffsets = new Vector3[]
        {
            Vector3.forward,
            Vector3.left,
            Vector3.back,
            Vector3.right
        };

        public BattleZone(KeyPoint point)
        {
            this.point = point;
        }

        /// <summary>
        /// A squad keeps the first spot it was given. New squads get offsets in turn, so the fifth
        /// squad (count 4) reuses the forward spot of the first.
        /// </summary>
        public Vector3 GetLocation(AISquad squad)
        {
            if (reservedLocations.ContainsKey(squad))
                return reservedLocations[squad];

            Vector3 pos = position + squadsOffsets[reservedLocations.Count % squadsOffsets.Length] * SQUAD_OFFSET;
            reservedLocations.Add(squad, pos);
            return pos;
        }

        /// <summary>
        /// Sorts zones by ascending ground path length from basePoint to each zone's key point.
        /// </summary>
        public class DistanceComparer : Comparer<BattleZone>
        {
            public KeyPoint basePoint;

            public override int Compare(BattleZone a, BattleZone b)
            {
                float aDist = basePoint.GetPathLength(a.point, Target.Type.Ground);
                float bDist = basePoint.GetPathLength(b.point, Target.Type.Ground);
                return aDist == bDist ? 0 : aDist < bDist ? -1 : 1;
            }
        }
    }
    #endregion

    #endregion

    #region DEFENCE

    /// <summary>
    /// Picks a defence zone. If enemies are there and the defenders' chance is below Lerp(0, 0.25,
    /// caution), it recruits non-defence squads one at a time, best individual chance first, until
    /// the combined chance reaches that level or no squads remain. With no zone, or no targets in
    /// it, every defence squad is released back to normal planning.
    /// </summary>
    private void UpdateDefenceLogic()
    {
        defenceZone = GetDefenceZone(defenceZone);
        if (defenceZone != null)
        {
            List<Target> targets = controller.GetTargets(defenceZone.position, defenceZone.range);
            if (targets.Count > 0)
            {
                float defenceChance = data.GetBattleChance(defenceSquads, targets);
                // For example, at caution 0.5 the defenders need a chance of at least 0.125.
                float minChance = Mathf.Lerp(MIN_EFFECTIVITY, MAX_EFFECTIVITY, controller.caution);
                if (defenceChance < minChance)
                {
                    sortedSquadsList.Clear();

                    for (int i = 0; i < activeSquads.Count; i++)
                    {
                        if (!defenceSquads.Contains(activeSquads[i]))
                            sortedSquadsList.Add(activeSquads[i]);
                    }

                    squadDistanceComparer.point = defenceZone.position;
                    // The sort decides only ties in GetOptimalSquad, so of two equally strong
                    // squads the nearer one is recruited.
                    sortedSquadsList.Sort(squadDistanceComparer);
                    // Each pass removes one squad from the list, so the loop ends at the latest
                    // when the list is empty.
                    while (defenceChance < minChance && sortedSquadsList.Count > 0)
                    {
                        AISquad squad = GetOptimalSquad(sortedSquadsList, targets);
                        if (squad != null)
                        {
                            sortedSquadsList.Remove(squad);
                            defenceSquads.Add(squad);
                            defenceChance = data.GetBattleChance(defenceSquads, targets);
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                for (int i = 0; i < defenceSquads.Count; i++)
                {
                    AISquad squad = defenceSquads[i];
                    // Strictly above the minimum, so a combined chance exactly equal to it leaves
                    // the defenders passive.
                    if (defenceChance > Mathf.Lerp(MIN_EFFECTIVITY, MAX_EFFECTIVITY, controller.caution))
                    {
                        squad.mode = AISquad.Mode.Aggressive;
                        squad.position = defenceZone.GetLocation(squad);
                    }
                    else
                    {
                        squad.mode = AISquad.Mode.Passive;

                        // A weak defence holds the zone only with a concentrated, healthy squad;
                        // otherwise the squad falls back to the first safe zone toward the main
                        // point.
                        if (squad.concenration > Mathf.Lerp(MAX_CONCENRATION, MIN_CONCENRATION, intensity) &&
                            squad.healthRate > Mathf.Lerp(MIN_SAFE_RATE, MAX_SAFE_RATE, controller.caution))
                        {
                            // The squad holds if it has at least as many units as there are
                            // targets, or if it is staffed above Lerp(1.0, 0.2, intensity).
                            if (squad.unitsCount >= targets.Count ||
                            squad.staffing > Mathf.Lerp(MAX_STAFFING, MIN_STAFFING, intensity))
                            {
                                squad.position = defenceZone.GetLocation(squad);
                            }
                            else
                            {
                                squad.position = GetSafeZone(squad, defenceZone.point).GetLocation(squad);
                            }
                        }
                        else
                        {
                            squad.position = GetSafeZone(squad, defenceZone.point).GetLocation(squad);
                        }
                    }
                }
            }
            else
            {
                while (defenceSquads.Count > 0)
                {
                    // Release is called before removal, and the list is emptied from the front.
                    defenceSquads[0].Release();
                    defenceSquads.RemoveAt(0);
                }
            }
        }
        else
        {
            while (defenceSquads.Count > 0)
            {
                defenceSquads[0].Release();
                defenceSquads.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Scans zones nearest the main point first. Above PASSIVE_INTENSITY, it takes an enemy-marked
    /// zone at, or connected to, a control point that the faction itself owns and that has at least
    /// one structure. Otherwise it takes an enemy-marked zone where the faction has influence. If
    /// nothing matches, it keeps the previous zone while that zone is still marked Enemies, else
    /// returns null.
    /// </summary>
    private BattleZone GetDefenceZone(BattleZone defenceZone)
    {
        for (int i = 0; i < zones.Count; i++)
        {
            BattleZone zone = zones[i];
            if (zone.marker == BattleZone.Marker.Enemies)
            {
                if (intensity > PASSIVE_INTENSITY)
                {
                    if (zone.point.controlPoint != null)
                    {
                        ControlPoint controlPoint = zone.point.controlPoint;
                        if (controlPoint.faction == faction && controlPoint.GetStructuresCount() > 0)
                        {
                            return zone;
                        }
                    }
                    for (int j = 0; j < zone.point.connections.Count; j++)
                    {
                        KeyPoint key = zone.point.connections[j];
                        if (key.controlPoint != null)
                        {
                            ControlPoint controlPoint = key.controlPoint;
                            if (controlPoint.faction == faction && controlPoint.GetStructuresCount() > 0)
                            {
                                return zone;
                            }
                        }
                    }
                }
                else
                {
                    if (zone.point.GetFactionInfluence(faction))
                    {
                        return zone;
                    }
                }
            }
        }
        if (defenceZone != null && defenceZone.marker == BattleZone.Marker.Enemies)
        {
            return defenceZone;
        }
        return null;
    }

    #endregion

    #region BATTLE MAP

    /// <summary>
    /// Rebuilds every zone marker from the controller's enemy check within the zone's range.
    /// Markers end up only as Enemies or Unknown, never Checked.
    /// </summary>
    private void UpdateBattleMap()
    {
        for (int i = 0; i < zones.Count; i++)
        {
            BattleZone zone = zones[i];
            if (controller.ChechEnemies(zone.position, zone.range))
            {
                zone.marker = BattleZone.Marker.Enemies;
            }
            else
            {
                zone.marker = BattleZone.Marker.Unknown;
            }
        }
    }

    #endregion

    /// <summary>
    /// Counts units in active squads only; squads that were destroyed and not refilled add nothing.
    /// </summary>
    public int GetUnitsCount()
    {
        int count = 0;
        for (int i = 0; i < activeSquads.Count; i++)
        {
            count += activeSquads[i].unitsCount;
        }
        return count;
    }

    public float GetBattleSituation(List<Target> targets, Vector3 point, float range)
    {
        // Unlike GetEffectivity, this passes every squad ever created, not only the active ones,
        // along with the given point and range.
        return data.GetBattleChance(squads, targets, point, range);
    }

    /// <summary>
    /// Draws a small sphere on each zone, grey for Unknown, green for Checked and red for Enemies,
    /// plus a red wire sphere of radius 5 around the current defence zone.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (zones != null)
        {
            for (int i = 0; i < zones.Count; i++)
            {
                BattleZone zone = zones[i];
                Gizmos.color = zone.marker == BattleZone.Marker.Unknown ? Color.gray : zone.marker == BattleZone.Marker.Checked ? Color.green : Color.red;
                Gizmos.DrawSphere(zone.position, 0.5f);
            }
        }

        if (defenceZone != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(defenceZone.position, 5);
        }
    }
}
