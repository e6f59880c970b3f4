/*
 * Sets up a scripted tutorial opponent. Init builds a refinery at reduced health on the start
 * point's best resource platform and spawns a single guardian unit at the rally point.
 * FixedUpdate, every DELAY ticks, sends an idle guardian at a faction target found within the
 * base's vision range.
 */
using UnityEngine;

public class AITutorialController : AObject
{
    private const float HEALTH_RATE = 0.25f;
    private const int DELAY = 5;
    private const int REFINERY_INDEX = 0;

    private const int DEFAULT_CHASSIS = 0;
    private const int DEFAULT_WEAPON = 0;

    private ControlPoint basePoint;
    private Faction faction;
    private Unit guardian;

    public void Init(Faction faction, ControlPoint startPoint)
    {
        this.faction = faction;
        this.basePoint = startPoint;

        Platform optimalPlatform = startPoint.GetOptimalResourcesPlatform();
        if (optimalPlatform != null)
        {
            Structure refinery = faction.constructor.ConstructStructure(optimalPlatform, REFINERY_INDEX, true);
            // The refinery starts at a quarter of its health.
            refinery.SetHealthRate(HEALTH_RATE);
        }

        Transform rallyPoint = startPoint.rallyPoint;
        guardian = faction.constructor.ConstructUnit(rallyPoint.position, rallyPoint.rotation, DEFAULT_CHASSIS, DEFAULT_WEAPON);
    }

    private void FixedUpdate()
    {
        // Retargets only while the guardian exists, is alive and has no target, so an ongoing
        // attack is never interrupted.
        if (GetTick(DELAY) && guardian != null && guardian.alive && guardian.controller.target == null)
        {
            Target target = FindTarget(basePoint.position, basePoint.vistionRange);
            if (target != null)
                guardian.Attack(target);
        }
    }

    /// <summary>
    /// Returns the first match in list order, not the nearest; null if none.
    /// </summary>
    private Target FindTarget(Vector3 point, float range)
    {
        for (int i = 0; i < faction.targets.Count; i++)
        {
            Target target = faction.targets[i];
            if (Utils.IsRangeLow(target.position, point, range))
                return target;
        }
        return null;
    }
}
