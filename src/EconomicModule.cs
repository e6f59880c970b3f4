/*
 * Builds refineries on mineral control points whose battle situation is positive, and reports how
 * well refinery income covers the demand from the technology and military modules. Init subscribes
 * to the faction's element events, so the refinery list follows each refinery from when it is
 * added until it is destroyed. While intensity is positive and a free spot exists, UpdateModule
 * either buys a refinery or, if the faction cannot pay, moves resources into a private reserve.
 * That reserve pays part of later purchases, and Release gives it back to the faction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class EconomicModule : AIModule 
{
    private const float INCOME_PER_REFINERY = 5;
    private const int MAX_REFINERY_SPOTS = 3;

    private const int REFINERY_INDEX = 0;

    public AnimationCurve reservedResourcesCurve;
    public int reserveIncome;

    // Variables
    private int reservedResources;
    /// <summary>
    /// Refineries reported through onElementAdded and not yet destroyed; only their count is used,
    /// in GetEffectivity.
    /// </summary>
    private List<Refinery> refineries = new List<Refinery>();

    public override void Init(AIController controller)
    {
        base.Init(controller);

        faction.onElementAdded += OnElementAdded;
    }

    private void OnElementAdded(Faction faction, Target element)
    {
        Refinery refinery = element as Refinery;
        if(refinery != null)
        {
            refinery.onDestroyed += OnRefineryDestroyed;
            refineries.Add(refinery);
        }
    }

    private void OnRefineryDestroyed(Target element)
    {
        // Detaching the handler here keeps a destroyed refinery from calling back into this
        // module.
        element.onDestroyed -= OnRefineryDestroyed;
        refineries.Remove((Refinery)element);
    }

    public override bool UpdateModule()
    {
        if (intensity > 0)
        {
            if(GetRefinerySpotsCount() > 0)
            {
                int price = faction.constructor.GetStructurePrice(REFINERY_INDEX);
                // The reserve covers as much of the price as it can: a price of 100 with 30
                // reserved leaves 70 for the faction to pay. The reserve is reduced only after
                // construction is started.
                int reservedPayment = (price < reservedResources) ? price : reservedResources;
                price -= reservedPayment;

                if (faction.TestPayment(price))
                {
                    Platform platform = GetOptimapPlatform();
                    // The platform is checked before Payment, so nothing is charged when no point
                    // has a free spot.
                    if (platform != null && faction.Payment(price))
                    {
                        faction.constructor.ConstructStructure(platform, REFINERY_INDEX, false);
                        reservedResources -= reservedPayment;
                    }
                }
                else
                {
                    // Builds up the reserve instead, scaled by the curve at the current intensity:
                    // reserveIncome 20 with a curve value of 0.5 moves 10 per update, and only if
                    // the faction can pay it.
                    int income = Mathf.RoundToInt(reserveIncome * reservedResourcesCurve.Evaluate(intensity));
                    if (faction.Payment(income))
                        reservedResources += income;
                }
            }
        }

        return base.UpdateModule();
    }

    public override float GetEffectivity()
    {
        float requirement = 0;
        requirement += controller.technologyModule.GetEconomicRequirement();
        requirement += controller.militaryModule.GetEconomicRequirement();
        // Refinery income divided by the combined demand: 3 refineries give 15, and against a
        // requirement of 30 that is 0.5. With no demand the module reports 1.
        return requirement > 0 ? INCOME_PER_REFINERY * refineries.Count / requirement : 1;
    }

    public override void Release()
    {
        // Returns the set-aside resources so they are not lost when the module stops.
        faction.Income(reservedResources);
        reservedResources = 0;
    }

    public int GetRefinerySpotsCount()
    {
        int count = 0;
        for (int i = 0; i < controller.controlPoints.Count; i++)
        {
            ControlPoint controlPoint = controller.controlPoints[i];
            if (controlPoint.mineralPoint != null &&
                controller.GetBattleSituation(controlPoint.position, controlPoint.vistionRange) > 0)
            {
                // Half the platforms, capped at 3, minus the refineries already there, never below
                // 0: 8 platforms with one refinery give min(4,3)-1 = 2.
                count += Mathf.Max(Mathf.Min(controlPoint.platforms.Length / 2, MAX_REFINERY_SPOTS) -
                           GetRefineriesCount(controlPoint), 0);
            }
        }

        return count;
    }

    private int GetRefineriesCount(ControlPoint controlPoint)
    {
        int count = 0;
        for (int i = 0; i < controlPoint.platforms.Length; i++)
        {
            if (controlPoint.platforms[i].structure as Refinery != null)
                count++;
        }

        return count;
    }

    /// <summary>
    /// Same spot formula as GetRefinerySpotsCount, but without the battle-situation check, which
    /// the caller applies.
    /// </summary>
    public int GetResourcesSpots(ControlPoint controlPoint)
    {
        if (controlPoint.mineralPoint != null)
            return Mathf.Max(Mathf.Min(controlPoint.platforms.Length / 2, MAX_REFINERY_SPOTS) - 
                            GetRefineriesCount(controlPoint), 0);
        else
            return 0;
    }

    /// <summary>
    /// Chooses the point with the most free spots among those whose battle situation is positive.
    /// On a tie the earlier point wins, and null means no point has a spot.
    /// </summary>
    public Platform GetOptimapPlatform()
    {
        Platform platform = null;
        int spots = 0;
        for (int i = 0; i < controller.controlPoints.Count; i++)
        {
            ControlPoint controlPoint = controller.controlPoints[i];
            if(controller.GetBattleSituation(controlPoint.position, controlPoint.vistionRange) > 0)
            {
                int resourcesSpots = GetResourcesSpots(controlPoint);
                if (resourcesSpots > spots)
                {
                    spots = resourcesSpots;
                    platform = controlPoint.GetOptimalResourcesPlatform();
                }
            }
        }

        return platform;
    }
}
