/*
 * Runs the capture contest for one ControlPoint. On a self-controlled instance, FixedUpdate
 * periodically picks the challenging faction and an occupant balance, which is challenger units
 * minus opposing units in range; other instances receive both through SyncState. Update turns that
 * balance into a power value that falls while occupants are positive and recovers otherwise, and
 * reports 1 - power as progress. On the self-controlled instance, the point passes to the
 * challenger when power reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class ControlPointController : AObject
{
    const int DELAY = 5;

    public ControlPoint controlPoint;
    public AnimationCurve occupantsForceCurve;

    public Faction challenger;
    public Faction resistance;

    /// <summary>
    /// Power regained per second while no challenger is present.
    /// </summary>
    public float recoverForce = 0.1f;
    public float maxOccupants = 20;
    /// <summary>
    /// 1 means fully held by the current state; capture pushes it toward 0.
    /// </summary>
    public float power = 1;
    /// <summary>
    /// Can be zero or negative when defenders or resistance match or outnumber the challenger.
    /// </summary>
    public int occupants = 0;

    public List<Faction> factions;

    private bool selfControlled = false;

    Faction faction
    {
        get
        {
            return controlPoint.faction;
        }
    }

    void Start()
    {
        RandomizeTick(20);
    }

    void FixedUpdate()
    {
        if (selfControlled && GetTick(DELAY))
        {
            if (faction != null)
            {
                if (challenger == null)
                {
                    // An owned point is only challenged while all its platforms are empty; a
                    // structure on any platform also drops an existing challenger.
                    if (controlPoint.GetStructuresCount() == 0)
                    {
                        SetChallenger(FindChallenger(controlPoint.faction));

                        if (challenger != null)
                        {
                            controlPoint.SetColorScheme(challenger.colorSchemeId);
                            // Example: 4 challenger units and 1 owner unit in range give 3
                            // occupants.
                            SetOccupants(controlPoint.GetTargetCounts(challenger) - controlPoint.GetTargetCounts(controlPoint.faction));
                        }
                    }
                }
                else
                {
                    if (controlPoint.GetStructuresCount() > 0)
                    {
                        SetChallenger(null);
                    }
                    else
                    {
                        SetOccupants(controlPoint.GetTargetCounts(challenger) - controlPoint.GetTargetCounts(controlPoint.faction));
                    }

                }
            }
            else
            {
                if (challenger == null)
                {
                    SetChallenger(FindChallenger());

                    if (challenger != null)
                    {
                        controlPoint.SetColorScheme(challenger.colorSchemeId);
                    }
                }

                // On a neutral point, the challenger's count is reduced by that of its strongest
                // enemy in range; challenger 5 against resistance 2 gives 3.
                if (challenger != null)
                {
                    SetOccupants(controlPoint.GetTargetCounts(challenger));

                    resistance = FindResistance(challenger);
                    if (resistance != null)
                    {
                        SetOccupants(occupants - controlPoint.GetTargetCounts(resistance));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Raises StateUpdated only when the value really changes.
    /// </summary>
    void SetChallenger(Faction value)
    {
        if (challenger != value)
        {
            challenger = value;
            controlPoint.StateUpdated();
        }
    }

    void SetOccupants(int value)
    {
        if (occupants != value)
        {
            occupants = value;
            controlPoint.StateUpdated();
        }
    }

    /// <summary>
    /// Applies state from the controlling instance without raising StateUpdated, and recolours the
    /// bar only when the challenger changes.
    /// </summary>
    public void SyncState(Faction challenger, int occupants)
    {
        if (this.challenger != challenger)
        {
            this.challenger = challenger;
            if (challenger != null)
            {
                controlPoint.SetColorScheme(challenger.colorSchemeId);
            }
        }
        this.occupants = occupants;
    }

    /// <summary>
    /// Example: occupants 5 with maxOccupants 20 gives rate 0.25, so power falls by
    /// occupantsForceCurve(0.25) per second. With zero or negative occupants, the rate counts at
    /// least one unit, so an empty point recovers at curve(0.05). Reaching 1 clears the challenger
    /// locally and pins power at 1.
    /// </summary>
    void Update()
    {
        if (challenger != null)
        {
            if (occupants > 0)
            {
                var rate = occupants / maxOccupants;
                power -= occupantsForceCurve.Evaluate(rate) * Time.deltaTime;

                // Only the self-controlled instance changes ownership; SetFaction calls back
                // OnFactionSet, which resets power to 1.
                if (selfControlled && power <= 0)
                {
                    controlPoint.SetFaction(challenger);
                }

                controlPoint.SetProgress(Mathf.Clamp01(1 - power));
            }
            else
            {
                var rate = Mathf.Max(Mathf.Abs(occupants), 1) / maxOccupants;
                power += occupantsForceCurve.Evaluate(rate) * Time.deltaTime;

                if (power >= 1)
                {
                    challenger = null;
                    power = 1;
                }
                controlPoint.SetProgress(1 - power);
            }
        }
        else if (power < 1)
        {
            // Without a challenger, power drifts back toward 1 at recoverForce per second; at 0.1,
            // recovering from 0 takes ten seconds.
            power += recoverForce * Time.deltaTime;
            controlPoint.SetProgress(Mathf.Clamp01(1 - power));
        }
    }

    /// <summary>
    /// factions feeds FindChallenger on neutral points. Starting power at 1 gives progress 0, which
    /// hides the bar.
    /// </summary>
    public void Init(List<Faction> factions, bool selfControlled = true)
    {
        this.factions = factions;
        this.selfControlled = selfControlled;

        power = 1;
        controlPoint.SetProgress(1 - power);
    }

    public void OnFactionSet(Faction faction)
    {
        challenger = null;
        occupants = 0;
        power = 1;
        controlPoint.SetProgress(1 - power);
    }

    /// <summary>
    /// Returns the enemy of target with the most elements in range, needing at least one. Ties keep
    /// the earlier enemy, and the result is null when none is present.
    /// </summary>
    Faction FindResistance(Faction target)
    {
        Faction value = null;
        var enemies = target.enemies;
        if (enemies != null)
        {
            int[] counts = new int[enemies.Count];

            for (int i = 0; i < enemies.Count; i++)
            {
                counts[i] = controlPoint.GetTargetCounts(enemies[i]);
            }

            int maxCount = 0;
            for (int i = 0; i < counts.Length; i++)
            {
                if (counts[i] > maxCount)
                {
                    maxCount = counts[i];
                    value = enemies[i];
                }
            }
        }
        return value;
    }

    /// <summary>
    /// With a target (the owner), only its enemies count, and one must outnumber the owner's own
    /// count in range. Without a target, every faction in factions counts, and at least one unit is
    /// needed. Example: owner 3, enemy A 3 and enemy B 4 picks B; with only A at 3 the result is
    /// null.
    /// </summary>
    Faction FindChallenger(Faction target = null)
    {
        Faction value = null;
        var enemies = target != null ? target.enemies : factions;
        if (enemies != null)
        {
            int[] counts = new int[enemies.Count];

            for (int i = 0; i < enemies.Count; i++)
            {
                counts[i] = controlPoint.GetTargetCounts(enemies[i]);
            }

            int maxCount = target != null ? controlPoint.GetTargetCounts(target) : 0;
            for (int i = 0; i < counts.Length; i++)
            {
                if (counts[i] > maxCount)
                {
                    maxCount = counts[i];
                    value = enemies[i];
                }
            }
        }

        return value;
    }
}
