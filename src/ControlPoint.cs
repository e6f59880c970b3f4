/*
 * A capturable map point with a set of building platforms and a capture progress bar. While an
 * allied faction holds it, the point registers with the fog of war as a dispeller.
 * ControlPointController runs the capture logic and calls back into SetFaction, SetProgress,
 * SetColorScheme and StateUpdated. SyncState and GetSyncState pass the challenger, as a scenario
 * faction index, and the occupant count between instances. The platform queries pick free
 * platforms (those without a structure) by squared distance, for resource, covered or strategic
 * placement.
 */
using System;

using UnityEngine;

public class ControlPoint : AObject, FogDispeller
{
    /// <summary>
    /// Sync value meaning no challenger; it sits in the faction index slot, so real faction indices
    /// must differ from it.
    /// </summary>
    const int NONE = 0xFF;
    const float GIZMOS_SIZE = 0.25f;
    /// <summary>
    /// FixedUpdate refreshes progress bar visibility only on ticks for which GetTick(DELAY) returns
    /// true.
    /// </summary>
    const int DELAY = 5;

    public ControlPointController controller;
    public Platform[] platforms;
    public MineralPoint mineralPoint;
    public Transform rallyPoint;
    public UICircleBar progressBar;
    public Material[] colorSchemes;

    public float controlRange = 5;
    public float vistionRange = 10;

    private FogOfWar fogOfWarReference;
    private Scenario scenario;

    public Faction faction { get; private set; }

    public int id { get; set; }

    /// <summary>
    /// Looks up the FogOfWar on first use and keeps it for later calls from SetFaction and
    /// FixedUpdate.
    /// </summary>
    protected FogOfWar fogOfWar
    {
        get
        {
            if (fogOfWarReference == null)
            {
                fogOfWarReference = FogOfWar.Find();
            }
            return fogOfWarReference;
        }
    }

    public event Action<ControlPoint, Faction> onFactionSet;

    public event Action<ControlPoint> onStateUpdated;

    void Start()
    {
        RandomizeTick(20);
    }

    /// <summary>
    /// Must run before SyncState or GetSyncState, which resolve faction indices through the stored
    /// scenario. isMaster decides whether the controller runs the capture logic itself.
    /// </summary>
    public void Init(Scenario scenario, bool isMaster = true)
    {
        this.scenario = scenario;
        controller.Init(scenario.factions, isMaster);
    }

    public void InitSync(int id)
    {
        this.id = id;
    }

    public void SyncState(int callengerId, int occupantsCount)
    {
        // NONE maps back to no challenger; any other value is treated as a scenario faction index.
        var challenger = callengerId != NONE ? scenario.GetFactionByIndex(callengerId) : null;
        controller.SyncState(challenger, occupantsCount);
    }

    public void GetSyncState(ref int callengerId, ref int occupantsCount)
    {
        callengerId = controller.challenger != null ? scenario.GetFactionIndex(controller.challenger) : NONE;
        occupantsCount = controller.occupants;
    }

    /// <summary>
    /// Passes the new owner to every platform. For an allied owner it shows the bar and adds this
    /// point as a fog dispeller; otherwise it hides the bar and removes the dispeller. onFactionSet
    /// listeners run before the controller resets challenger, occupants and power. value must not
    /// be null, because faction.ally is read.
    /// </summary>
    public void SetFaction(Faction value)
    {
        faction = value;

        for (int i = 0; i < platforms.Length; i++)
        {
            platforms[i].SetFaction(value);
        }

        if (faction.ally)
        {
            progressBar.visible = true;
            fogOfWar.AddDispeller(this);
        }
        else
        {
            progressBar.visible = false;
            fogOfWar.RemoveDispeller(this);
        }

        if (onFactionSet != null)
        {
            onFactionSet(this, faction);
        }

        controller.OnFactionSet(faction);
    }

    public void StateUpdated()
    {
        if (onStateUpdated != null)
        {
            onStateUpdated(this);
        }
    }

    /// <summary>
    /// SetFaction keeps the bar visible for allied owners. For enemy-owned and neutral points, the
    /// bar shows only while the fog reports the controlRange area around the point as visible.
    /// </summary>
    void FixedUpdate()
    {
        if (GetTick(DELAY))
        {
            if (faction != null)
            {
                if (!faction.ally)
                {
                    progressBar.visible = fogOfWar.CheckVisibility(position, controlRange);
                }
            }
            else
            {
                progressBar.visible = fogOfWar.CheckVisibility(position, controlRange);
            }
        }
    }

    public void SetColorScheme(int id)
    {
        progressBar.material = colorSchemes[id];
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(position, vistionRange);
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(position, controlRange);
    }

    /// <summary>
    /// The bar is shown only mid-capture: at exactly 0 or 1 it is hidden, while 0.4 shows it.
    /// </summary>
    public void SetProgress(float value)
    {
        progressBar.SetProgress(value);
        progressBar.show = value < 1 && value > 0;
    }

    /// <summary>
    /// Counts the target faction's elements that Utils.IsRangeLow accepts against controlRange from
    /// this point. The controller compares these counts to choose challengers and occupant
    /// balances.
    /// </summary>
    public int GetTargetCounts(Faction target)
    {
        int count = 0;
        for (int i = 0; i < target.elements.Count; i++)
        {
            var element = target.elements[i];

            if (Utils.IsRangeLow(position, element.position, controlRange))
            {
                count++;
            }
        }
        return count;
    }

    public Platform GetOptimalResourcesPlatform()
    {
        if (mineralPoint != null)
        {
            return GetClosestFreePlatform(mineralPoint.position);
        }
        return null;
    }

    /// <summary>
    /// Picks the free platform nearest the centre among those not lying toward the mineral point,
    /// else the nearest free platform overall. Example: mineral at (0,0,0) and centre at (5,0,0)
    /// give direction (5,0,0). A platform at (3,0,0) gives dot -10 and is skipped, while one at
    /// (6,0,0) gives 5 and qualifies. The -0.1 threshold applies to the unnormalized dot, so
    /// platforms nearly perpendicular to direction still count.
    /// </summary>
    public Platform GetOptimalCoveredPlatform()
    {
        if (mineralPoint != null)
        {
            Platform optimalPlatform = null;
            Vector3 direction = position - mineralPoint.position;
            float shortedRange = Mathf.Infinity;
            for (int i = 0; i < platforms.Length; i++)
            {
                var platform = platforms[i];

                if (platform.structure == null)
                {
                    var range = (platform.position - position).sqrMagnitude;

                    if (range < shortedRange && Vector3.Dot(direction, platform.position - position) > -0.1f)
                    {
                        optimalPlatform = platform;
                        shortedRange = range;
                    }
                }
            }

            return optimalPlatform != null ? optimalPlatform : GetClosestFreePlatform(position);
        }
        else
        {
            return GetClosestFreePlatform(position);
        }
    }

    /// <summary>
    /// Prefers the free platform furthest from the mineral point, then the free one closest to the
    /// rally point, then the first free platform in array order. Returns null when none is free.
    /// </summary>
    public Platform GetOptimalStrategicPlatform()
    {
        if (mineralPoint != null)
        {
            return GetFurtherFreePlatform(mineralPoint.position);
        }
        else if (rallyPoint != null)
        {
            return GetClosestFreePlatform(rallyPoint.position);
        }
        else
        {
            for (int i = 0; i < platforms.Length; i++)
            {
                var platform = platforms[i];
                if (platform.structure == null)
                {
                    return platform;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Starts from 0 and needs a strictly greater squared distance, so a platform exactly at point
    /// is never returned and ties keep the earlier platform. Returns null when no platform is free.
    /// </summary>
    public Platform GetFurtherFreePlatform(Vector3 point)
    {
        float furthestRange = 0f;
        Platform furthestPlatform = null;
        for (int i = 0; i < platforms.Length; i++)
        {
            var platform = platforms[i];

            if (platform.structure == null)
            {
                var range = (point - platform.position).sqrMagnitude;

                if (range > furthestRange)
                {
                    furthestRange = range;
                    furthestPlatform = platform;
                }
            }
        }
        return furthestPlatform;
    }

    /// <summary>
    /// Squared distances order platforms the same as real distances without square roots. Ties keep
    /// the earlier platform, and the result is null when every platform holds a structure.
    /// </summary>
    public Platform GetClosestFreePlatform(Vector3 point)
    {
        float shortedRange = Mathf.Infinity;
        Platform closestPlatform = null;
        for (int i = 0; i < platforms.Length; i++)
        {
            var platform = platforms[i];

            if (platform.structure == null)
            {
                var range = (point - platform.position).sqrMagnitude;

                if (range < shortedRange)
                {
                    shortedRange = range;
                    closestPlatform = platform;
                }
            }
        }
        return closestPlatform;
    }

    public int GetFreePlatformsCount()
    {
        int count = 0;

        for (int j = 0; j < platforms.Length; j++)
        {
            if (platforms[j].structure == null)count++;
        }

        return count;
    }

    public int GetStructuresCount()
    {
        int count = 0;

        for (int j = 0; j < platforms.Length; j++)
        {
            if (platforms[j].structure != null) count++;
        }

        return count;
    }

    /// <summary>
    /// Returns vistionRange, not controlRange.
    /// </summary>
    public float GetRange()
    {
        return vistionRange;
    }

    public Vector3 GetPosition()
    {
        return position;
    }
}
