/*
 * Runs the military side of an AI faction: it queues structures, orders units and starts upgrades.
 * Event handlers attached in Init keep the factory, supply and unit lists, the ready-factory count
 * and the count of supplies under construction in step with the game. UpdateModule reads that
 * state to build the head of the structure queue and to order the unit GetOptimalUnit picks, or to
 * queue the factory or supply that unit needs. Once an armory is ready it also starts the
 * lowest-level upgrade. Every cost is paid first from a reserve that grows when something can't be
 * afforded, and Release returns that reserve.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MilitaryModule : AIModule 
{
    private const int AVARANGE_UNITS_COUNT = 6;

    /// <summary>
    /// Indices into the constructor's structure list. Ground units map to FACTORY_INDEX and all
    /// other unit types map to AIRPORT_INDEX.
    /// </summary>
    private const int FACTORY_INDEX = 1;
    private const int AIRPORT_INDEX = 7;
    private const int SUPPLY_INDEX = 2;
    private const int ARMORY_INDEX = 3;
    private const int TURRET_INDEX = 6;

    private const int MAX_FACTORY_COUNT = 4;
    private const int OPTIMAL_SUPPLY_FOR_ARMORY = 20;
    /// <summary>
    /// GetOptimalUpgrade only accepts levels strictly below this, so upgrades at level 3 are never
    /// chosen.
    /// </summary>
    private const int MAX_UPGRADE_LEVEL = 3;

    public AnimationCurve reservedResourcesCurve;
    public int reserveIncome;

    // Variables
    private int reservedResources;
    /// <summary>
    /// Set once in Init; when false, the armory and upgrade steps are skipped for the module's
    /// lifetime.
    /// </summary>
    private bool enableArmoryLogic;

    private Armory activeArmory;
    /// <summary>
    /// Factories that finished construction and are not yet destroyed; units are ordered only while
    /// this is positive.
    /// </summary>
    private int activeFactories;
    /// <summary>
    /// Supplies added but not yet finished. A new supply is queued only while this is zero.
    /// </summary>
    private int suppliesInConstruction;

    private List<Factory> factories = new List<Factory>();
    private List<Supply> supplies = new List<Supply>();
    /// <summary>
    /// Structure indices waiting to be built, handled front first. Every Add is guarded by
    /// Contains, so each index appears at most once.
    /// </summary>
    private List<int> structuresOrderList = new List<int>();
    private List<Unit> units = new List<Unit>();

    public override void Init(AIController controller)
    {
        base.Init(controller);

        faction.onElementAdded += OnElementAdded;
        faction.orderController.onOrderCompleted += OnOrderCompleted;
        faction.orderController.onOrderCanceled += OnOrderCanceled;
        faction.orderController.onOrderDisabled += OnOrderDisabled;

        enableArmoryLogic = faction.constructor.CheckStructureAvailability(ARMORY_INDEX);
    }
    
    private void OnOrderCanceled(UnitOrdersController orderController, UnitOrder order)
    {
        // A canceled order gives its price back to the faction.
        faction.Refund(order.price);
    }

    private void OnOrderDisabled(UnitOrdersController orderController, UnitOrder order)
    {
        orderController.CancelOrder(order);
    }

    private void OnOrderCompleted(UnitOrdersController orderController, UnitOrder order)
    {
        Transform spawnPoint = order.factory.spawnPoint;
        // A finished order spawns its unit at the ordering factory's spawn point, using the
        // order's platform and weapon.
        faction.constructor.ConstructUnit(spawnPoint.position, spawnPoint.rotation, order.platformIndex, order.weaponIndex);
    }

    public override bool UpdateModule()
    {
        if (intensity > 0)
        {
            // Records whether any step below fell short, so the reserve grows at most once per
            // update.
            bool requireIncome = false;
            if (structuresOrderList.Count > 0)
            {
                int structureIndex = structuresOrderList[0];
                int price = faction.constructor.GetStructurePrice(structureIndex);
                // Same reserve split as for units and upgrades. The queue entry is removed only
                // after construction starts, so a failed attempt is retried on the next update.
                int reservedPayment = (price < reservedResources) ? price : reservedResources;
                price -= reservedPayment;

                if (faction.TestPayment(price))
                {
                    // If no platform is found the head entry stays, and every entry behind it
                    // waits too.
                    Platform platform = GetOptimalPlatfrom();

                    if (platform != null && faction.Payment(price))
                    {
                        faction.constructor.ConstructStructure(platform, structureIndex, false);
                        reservedResources -= reservedPayment;
                        structuresOrderList.RemoveAt(0);
                    }
                }
                else
                    requireIncome = true;
            }

            if (activeFactories > 0)
            {
                UnitConstructor.UnitParams unitParams = new UnitConstructor.UnitParams();
                if (GetOptimalUnit(ref unitParams))
                {
                    // A unit that needs more supply than is available is not ordered; a supply
                    // structure may be queued instead.
                    if (unitParams.supply <= faction.availableSupply)
                    {
                        int price = unitParams.price;
                        int reservedPayment = (price < reservedResources) ? price : reservedResources;
                        price -= reservedPayment;

                        if (faction.TestPayment(price))
                        {
                            int ordersCount = faction.orderController.GetOrdersCount(unitParams.type);
                            int factoriesCount = GetFactoriesCount(unitParams.type);

                            // More pending orders of this type than factories of the type means a
                            // new factory or airport is queued, up to 4, instead of another order.
                            // For example, 3 orders with 2 ground factories queues a factory,
                            // while 2 orders with 2 factories places the order.
                            if (ordersCount > factoriesCount)
                            {
                                if (factoriesCount < MAX_FACTORY_COUNT)
                                {
                                    int structureIndex = unitParams.type == Target.Type.Ground ? FACTORY_INDEX : AIRPORT_INDEX;
                                    if (!structuresOrderList.Contains(structureIndex))
                                    {
                                        structuresOrderList.Add(structureIndex);
                                    }
                                }
                            }
                            else if (faction.Payment(price))
                            {
                                faction.orderController.AddNewOrder(unitParams);
                                reservedResources -= reservedPayment;
                            }
                        }
                        else
                            requireIncome = true;
                    }
                    else if(suppliesInConstruction == 0 && faction.supplyLimit < faction.maxSupply && 
                            !structuresOrderList.Contains(SUPPLY_INDEX))
                    {
                        // Queued only if no supply is being built, the limit can still rise, and
                        // none is already queued.
                        structuresOrderList.Add(SUPPLY_INDEX);
                    }
                }
            }
            else if(factories.Count == 0 && !structuresOrderList.Contains(FACTORY_INDEX))
            {
                // With no ready factory, a first one is queued only if none exists at all, so a
                // factory still under construction is not duplicated.
                structuresOrderList.Add(FACTORY_INDEX);
            }

            if (enableArmoryLogic)
            {
                if (activeArmory == null)
                {
                    // The armory is queued once faction supply exceeds 20.
                    if (faction.supply > OPTIMAL_SUPPLY_FOR_ARMORY && !structuresOrderList.Contains(ARMORY_INDEX))
                    {
                        structuresOrderList.Add(ARMORY_INDEX);
                    }
                }
                else
                {
                    // Only one upgrade runs at a time, and only once the armory is ready.
                    if (activeArmory.ready && faction.upgradesController.activeUpgrades.Count == 0)
                    {
                        UpgradesController.Upgrade upgrade = GetOptimalUpgrade();
                        if (upgrade != null)
                        {
                            int price = upgrade.price;
                            int reservedPayment = (price < reservedResources) ? price : reservedResources;
                            price -= reservedPayment;

                            if (faction.Payment(price))
                            {
                                faction.upgradesController.StartUpgrade(upgrade);
                                reservedResources -= reservedPayment;
                            }
                            else
                                requireIncome = true;
                        }
                    }
                }
            }

            if (requireIncome)
            {
                // Same intensity-scaled reserve top-up as the economic module, run once if any
                // step above lacked funds.
                int income = Mathf.RoundToInt(reserveIncome * reservedResourcesCurve.Evaluate(intensity));
                if (faction.Payment(income))
                    reservedResources += income;
            }
        }

        return base.UpdateModule();
    }

    public override void Release()
    {
        faction.Income(reservedResources);
        reservedResources = 0;
    }

    public Platform GetOptimalPlatfrom()
    {
        ControlPoint controlPoint = controller.GetOptimalConstructionPoint();
        if(controlPoint != null)
        {
            return controlPoint.GetOptimalStrategicPlatform();
        }
        else
            return null;
    }

    public bool GetOptimalUnit(ref UnitConstructor.UnitParams unitParams)
    {
        // The masks and the similarity arrays share an indexing by component index.
        bool[] activePlatformMask = controller.technologyModule.GetActivePlatformsMask();
        bool[] activeWeaponMask = controller.technologyModule.GetActiveWeaponsMask();

        float[] similarityPlatformArray = new float[activePlatformMask.Length];
        float[] similarityWeaponArray = new float[activeWeaponMask.Length];

        // Each living unit and pending order adds 1/(maxSupply / supply), using integer division,
        // to its platform and weapon entries. With maxSupply 100, a unit of supply 10 adds 0.1 and
        // a unit of supply 25 adds 0.25, so larger units weigh more.
        for (int i = 0; i < units.Count; i++)
        {
            Unit unit = units[i];
            int priceIndex = faction.maxSupply / unit.supply;

            similarityPlatformArray[unit.platform.componentIndex] += 1f / priceIndex;
            similarityWeaponArray[unit.weapon.componentIndex] += 1f / priceIndex;
        }

        for(int i = 0; i < faction.orderController.orders.Count; i ++)
        {
            UnitOrder order = faction.orderController.orders[i];
            int priceIndex = faction.maxSupply / order.supply;

            similarityPlatformArray[order.platformIndex] += 1f / priceIndex;
            similarityWeaponArray[order.weaponIndex] += 1f / priceIndex;
        }

        int platformIndex = 0;
        int weaponIndex = 0;

        // With known targets, components are chosen for effectiveness against them given the
        // current mix. With no targets, the most technological active components are taken.
        if (controller.targets.Count > 0)
        {
            platformIndex = data.GetMostEffectivePlatform(controller.targets, similarityPlatformArray, activePlatformMask);
            weaponIndex = data.GetMostEffectiveWeapon(controller.targets, similarityWeaponArray, activeWeaponMask);
        }
        else
        {
            platformIndex = data.GetMostTechnologicalPlatform(activePlatformMask);
            weaponIndex = data.GetMostTechnologicalWeapon(activeWeaponMask);
        }

        unitParams = faction.constructor.GetUnitParams(platformIndex, weaponIndex);

        // unitParams is filled in either case, but callers use it only when this returns true,
        // that is, when the unit needs no further structures.
        if(unitParams.requiredStructure.Count == 0)
        {
            return true;
        }

        return false;
    }

    public override float GetEffectivity()
    {
        // Total supply as a fraction of the faction's maximum.
        return (float)faction.totalSupply / faction.maxSupply;
    }

    /// <summary>
    /// Estimates a spending rate. Each queued structure adds price/constructionTime, and the chosen
    /// unit adds its price/constructTime once per factory of its type: 2 factories with price 60
    /// and time 20 add 6.
    /// </summary>
    public override float GetEconomicRequirement()
    {
        float requirement = 0;

        for (int i = 0; i < structuresOrderList.Count; i ++)
        {
            Structure structure = faction.constructor.GetStructureByIndex(structuresOrderList[i]);
            requirement += structure.price / structure.constructionTime;
        }

        UnitConstructor.UnitParams unitParams = new UnitConstructor.UnitParams();
        if(GetOptimalUnit(ref unitParams))
        {
            int factoriesCount = GetFactoriesCount(unitParams.type);
            requirement += factoriesCount * (float)unitParams.price / unitParams.constructTime;
        }

        return requirement;
    }

    private UpgradesController.Upgrade GetOptimalUpgrade()
    {
        UpgradesController.Upgrade upgrade = null;

        // Starting at the maximum level keeps only lower-level upgrades; the first upgrade with
        // the lowest level wins, and null is returned when all are at level 3 or above.
        int lowestLevel = MAX_UPGRADE_LEVEL;
        for(int i = 0; i < faction.upgradesController.GetUpgradesCount(); i ++)
        {
            UpgradesController.Upgrade buff = faction.upgradesController.GetUpgradeByIndex(i);
            if(buff.level < lowestLevel)
            {
                upgrade = buff;
                lowestLevel = buff.level;
            }
        }

        return upgrade;
    }

    private void OnElementAdded(Faction faction, Target element)
    {
        // The element is matched against each type in turn; an element that fits none is ignored.
        Factory factory = element as Factory;
        if(factory != null)
        {
            factory.onConstructionCompleted += OnFactoryConstructionCompleted;
            factory.onDestroyed += OnFactoryDestroyed;
            factories.Add(factory);
        }
        else
        {
            Supply supply = element as Supply;
            if(supply != null)
            {
               supply.onDestroyed += OnSupplyDestroyed;
               supply.onConstructionCompleted += OnSupplyConstructionCompleted;
               // Every added supply counts as under construction until its completion handler runs
               // or it is destroyed while unfinished.
               suppliesInConstruction++;
               supplies.Add(supply);
            }
            else
            {
                Armory armory = element as Armory;
                if(armory != null)
                {
                   // A newly added armory replaces the tracked one.
                   activeArmory = armory;
                   activeArmory.onDestroyed += OnArmoryDestroyed;
                }
                else
                {
                    Unit unit = element as Unit;
                    if(unit != null)
                    {
                        unit.onDestroyed += OnUnitDestroyed;
                        units.Add(unit);
                    }
                }
            }
        }
    }

    private int GetFactoriesCount(Target.Type type)
    {
        int count = 0;
        for (int i = 0; i < factories.Count; i ++)
        {
            // Counts factories of this type whether or not they have finished construction.
            if (factories[i].type == type)
                count++;
        }

        return count;
    }

    private void OnUnitDestroyed(Target target)
    {
        target.onDestroyed -= OnUnitDestroyed;
        units.Remove((Unit)target);
    }

    private void OnArmoryDestroyed(Target target)
    {
        target.onDestroyed -= OnArmoryDestroyed;
        activeArmory = null;
    }

    private void OnSupplyConstructionCompleted(Structure structure)
    {
        structure.onConstructionCompleted -= OnSupplyConstructionCompleted;
        suppliesInConstruction--;
    }

    private void OnSupplyDestroyed(Target target)
    {
        Supply supply = target as Supply;
        supply.onDestroyed -= OnSupplyDestroyed;
        // Only an unfinished supply is still counted and still holds the completion handler, so
        // both are undone only in that case.
        if (!supply.ready)
        {
            suppliesInConstruction--;
            supply.onConstructionCompleted -= OnSupplyConstructionCompleted;
        }

        supplies.Remove(supply);
    }

    private void OnFactoryConstructionCompleted(Structure structure)
    {
        structure.onConstructionCompleted -= OnFactoryConstructionCompleted;
        activeFactories++;
    }

    private void OnFactoryDestroyed(Target target)
    {
        Factory factory = target as Factory;
        factory.onDestroyed -= OnFactoryDestroyed;
        // A ready factory was counted in activeFactories; an unfinished one only has its
        // completion handler left to detach.
        if (factory.ready)
        {
            activeFactories--;
        }
        else
        {
            factory.onConstructionCompleted -= OnFactoryConstructionCompleted;
        }

        factories.Remove(factory);
    }
}
