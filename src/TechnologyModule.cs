/*
 * Decides which structure the AI builds next and pays for it. It tracks its own structures via
 * faction.onElementAdded, and enemy units and structures via controller.onTargetAdded, recording
 * known enemy weapon and platform components in boolean masks. UpdateModule, while intensity is
 * above zero, picks a construction platform and the next structure, taken from the order list or
 * else from a counter-technology choice, and pays net of reserved resources, or sets more
 * resources aside. GetEffectivity and GetEconomicRequirement report to the controller, and Release
 * refunds the reserve. Init must run first because it allocates the masks.
 */
using System.Collections.Generic;
using UnityEngine;

public class TechnologyModule : AIModule
{
    /// <summary>
    /// Values are cast directly to and from constructor structure indices, so their order must
    /// match the constructor's structure list.
    /// </summary>
    public enum Buildings
    {
        Refinery,
        Factory,
        Supply,
        Armory,
        TracksLab,
        CannonLab,
        Turret,
        Airport,
        MechLab,
        RocketLab,
        LaserLab
    }

    private const int FIRST_ELEMENT = 0;
    /// <summary>
    /// Mask size; every component index written into the masks must be below 4, and the active
    /// masks read in GetEffectivity need at least 4 entries.
    /// </summary>
    private const int COMPONENTS_COUNT = 4;

    /// <summary>
    /// Reserve taken per failed purchase is round(reserveIncome × curve(intensity)); for example,
    /// 100 × 0.3 gives 30.
    /// </summary>
    public AnimationCurve reservedResourcesCurve;
    public int reserveIncome;

    /// <summary>
    /// Resources already taken from the faction and held toward the next structure; Release returns
    /// them.
    /// </summary>
    private int reservedResources;
    private List<Buildings> orderList = new List<Buildings>();
    private bool[] enemiesWeaponMask;
    private bool[] enemiesPlatformMask;
    private bool[] availablePlatformsMask;
    private bool[] availableWeaponsMask;
    private List<Structure> structures = new List<Structure>();
    private List<Unit> enemyUnits = new List<Unit>();

    public override void Init(AIController controller)
    {
        base.Init(controller);

        faction.onElementAdded += OnElementAdded;
        faction.constructor.onStructureConstructed += OnStructureConstructed;

        enemiesWeaponMask = new bool[COMPONENTS_COUNT];
        enemiesPlatformMask = new bool[COMPONENTS_COUNT];
        // Component 0 counts as a known enemy component from the start, so GetEffectivity's
        // denominator is at least 2 and never zero.
        enemiesWeaponMask[FIRST_ELEMENT] = true;
        enemiesPlatformMask[FIRST_ELEMENT] = true;

        availablePlatformsMask = new bool[COMPONENTS_COUNT];
        availableWeaponsMask = new bool[COMPONENTS_COUNT];
        for (int i = 0; i < COMPONENTS_COUNT; i++)
        {
            availablePlatformsMask[i] = faction.constructor.CheckPlatformAvailability(i);
            availableWeaponsMask[i] = faction.constructor.CheckWeaponAvailability(i);
        }

        controller.onTargetAdded += OnTargetAdded;
    }

    /// <summary>
    /// Removes only the first occurrence of the built type from the order list.
    /// </summary>
    private void OnStructureConstructed(UnitConstructor constructor, Structure structure)
    {
        if (orderList.Count > 0)
        {
            Buildings buildingType = (Buildings)constructor.GetStructureIndex(structure);
            if (orderList.Contains(buildingType))
                orderList.Remove(buildingType);
        }
    }

    /// <summary>
    /// Compares own active components with known enemy components. Enemy weapons {0,2} and platform
    /// {0} give a total of 3; with active weapons 0 and 1 and platform 0 the result is 1.0. It can
    /// exceed 1, because own components are counted whether or not they match.
    /// </summary>
    public override float GetEffectivity()
    {
        float currentEffectivity = 0f;
        float totalEffectivity = 0f;
        bool[] activeWeapons = GetActiveWeaponsMask();
        bool[] activePlatforms = GetActivePlatformsMask();

        for (int i = 0; i < COMPONENTS_COUNT; i++)
        {
            if (enemiesWeaponMask[i])
                totalEffectivity++;
            if (enemiesPlatformMask[i])
                totalEffectivity++;

            if (activeWeapons[i])
                currentEffectivity++;

            if (activePlatforms[i])
                currentEffectivity++;
        }
        return currentEffectivity / totalEffectivity;
    }

    public override float GetEconomicRequirement()
    {
        float requirement = 0f;
        int structureIndex = 0;
        // The structure the module builds next, after its prerequisite chain; cost per unit of
        // construction time is the demand rate.
        if (GetNextStructureIndex(ref structureIndex))
        {
            Structure structure = faction.constructor.GetStructureByIndex(structureIndex);
            // For example, price 300 over time 60 gives 5. GetNextStructureIndex may also pop a
            // ready head off the order list here.
            requirement += structure.price / structure.constructionTime;
        }
        return requirement;
    }

    public override void Release()
    {
        faction.Income(reservedResources);
        reservedResources = 0;
    }

    /// <summary>
    /// Enemy units mark their weapon and platform indices and are kept until destroyed. Enemy
    /// structures are matched by name against platform prerequisites first, then against the
    /// weapons of platform 0; the first match marks one mask and returns.
    /// </summary>
    private void OnTargetAdded(AIController controller, Target target)
    {
        Unit unitTarget = target as Unit;
        if (unitTarget != null)
        {
            enemiesWeaponMask[unitTarget.weapon.componentIndex] = true;
            enemiesPlatformMask[unitTarget.platform.componentIndex] = true;
            unitTarget.onDestroyed += OnUnitDestroyed;
            enemyUnits.Add(unitTarget);
        }
        else {
            Structure structureTarget = target as Structure;
            if (structureTarget != null)
            {
                UnitPlatform[] platforms = faction.constructor.platforms;
                for (int i = 0; i < platforms.Length; i++)
                {
                    UnitPlatform platform = platforms[i];
                    for (int j = 0; j < platform.requiredStructrures.Count; j++)
                    {
                        if (platform.requiredStructrures[j].name == structureTarget.name)
                        {
                            enemiesPlatformMask[platform.componentIndex] = true;
                            return;
                        }
                    }
                }

                for (int k = 0; k < platforms[FIRST_ELEMENT].weapons.Length; k++)
                {
                    UnitWeapon weapon = platforms[FIRST_ELEMENT].weapons[k];
                    for (int i = 0; i < weapon.requiredStructrures.Count; i++)
                    {
                        if (weapon.requiredStructrures[i].name == structureTarget.name)
                        {
                            enemiesWeaponMask[weapon.componentIndex] = true;
                            return;
                        }
                    }
                }
            }
        }       
    }

    private void OnUnitDestroyed(Target target)
    {
        target.onDestroyed -= OnUnitDestroyed;
        enemyUnits.Remove((Unit)target);
    }

    private void OnElementAdded(Faction faction, Target element)
    {
        Structure target = element as Structure;
        if (target != null)
        {
            target.onDestroyed += OnStructureDestroyed;
            structures.Add(target);
        }
    }

    private void OnStructureDestroyed(Target target)
    {
        target.onDestroyed -= OnStructureDestroyed;
        structures.Remove((Structure)target);
    }

    /// <summary>
    /// Reserve is applied first. With price 200 and reserve 150, the faction pays 50 and the
    /// reserve falls to 0. With a reserve of 300, it pays 0 and 100 stays reserved. If payment
    /// fails, the reserve is untouched and more is set aside.
    /// </summary>
    public override bool UpdateModule()
    {
        if (intensity > 0f)
        {
            int availableStructureIndex = 0;
            Platform platform = GetOptimalPlatfrom();
            if (platform != null && GetNextStructureIndex(ref availableStructureIndex))
            {
                int structurePrice = faction.constructor.GetStructurePrice(availableStructureIndex);
                int reserved = structurePrice < reservedResources ? structurePrice : reservedResources;
                structurePrice -= reserved;
                if (faction.Payment(structurePrice))
                {
                    faction.constructor.ConstructStructure(platform, availableStructureIndex, false);
                    reservedResources -= reserved;
                }
                else {
                    int reserve = Mathf.RoundToInt(reserveIncome * reservedResourcesCurve.Evaluate(intensity));
                    if (faction.Payment(reserve))
                        reservedResources += reserve;                    
                }
            }
        }
        return base.UpdateModule();
    }

    /// <summary>
    /// The order list takes precedence. If its head is still under construction, nothing is built
    /// until OnStructureConstructed removes that head; a head already built is dropped. Both
    /// return false.
    /// </summary>
    private bool GetNextStructureIndex(ref int structureIndex)
    {
        if (orderList.Count > 0)
        {
            structureIndex = (int)orderList[FIRST_ELEMENT];
            Structure structure = faction.constructor.structures[structureIndex];
            for (int i = 0; i < structures.Count; i++)
                if (structures[i].name == structure.name)
                {
                    if (structures[i].ready)
                        orderList.RemoveAt(FIRST_ELEMENT);
                    return false;
                }

            // A head not owned at all resolves to its deepest missing prerequisite.
            return GetRequiredStructure(ref structureIndex);
        }
        else
        {
            return GetOptimalTechnologicalStructure(ref structureIndex);
        }
    }

    /// <summary>
    /// Each entry is what faction.CheckAvailability reports for that weapon's required structures;
    /// the array is sized by the weapon count, not by COMPONENTS_COUNT.
    /// </summary>
    public bool[] GetActiveWeaponsMask()
    {
        UnitWeapon[] weapons = faction.constructor.weapons;
        bool[] availableWeapons = new bool[weapons.Length];
        for (int i = 0; i < availableWeapons.Length; i++)
            availableWeapons[i] = faction.CheckAvailability(weapons[i].requiredStructrures);

        return availableWeapons;
    }

    public bool[] GetActivePlatformsMask()
    {
        UnitPlatform[] platforms = faction.constructor.platforms;
        bool[] availablePlatforms = new bool[platforms.Length];
        for (int i = 0; i < availablePlatforms.Length; i++)
            availablePlatforms[i] = faction.CheckAvailability(platforms[i].requiredStructrures);

        return availablePlatforms;
    }

    /// <summary>
    /// Walks prerequisites in order. An owned and ready one is skipped, and an owned one still
    /// building returns false so the module waits. A missing one is recursed into, so the index
    /// ends at the deepest missing structure whose own needs are met. If Armory needs Factory and
    /// Factory needs Refinery, and nothing is owned, the result is Refinery and true.
    /// </summary>
    private bool GetRequiredStructure(ref int structureIndex)
    {
        Structure structure = faction.constructor.structures[structureIndex];
        if (structure.requiredStructrures.Count > 0)
        {
            for (int i = 0; i < structure.requiredStructrures.Count; i++)
            {
                Structure requiredStructure = structure.requiredStructrures[i];
                for (int j = 0; j < structures.Count; j++)
                {
                    if (structures[j].name == requiredStructure.name)
                    {
                        if (structures[j].ready)
                        {
                            requiredStructure = null;
                            break;
                        }
                        return false;
                    }
                }

                if (requiredStructure != null)
                {
                    structureIndex = faction.constructor.GetStructureIndex(requiredStructure);
                    return GetRequiredStructure(ref structureIndex);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// True when a structure of that name is owned, whether ready or not.
    /// </summary>
    private bool CheckStructure(int structureIndex)
    {
        Structure structure = faction.constructor.structures[structureIndex];
        for (int i = 0; i < structures.Count; i++)
            if (structures[i].name == structure.name)
                return true;

        return false;
    }

    /// <summary>
    /// If the platform most effective against current targets is already active, it picks a counter
    /// to known enemy weapons instead; otherwise the inactive one is returned to be unlocked.
    /// </summary>
    private int GetOptimalPlatform(bool[] activePlatformsMask)
    {
        int mostEffectivePlatform = data.GetMostEffectivePlatform(controller.targets, availablePlatformsMask);
        if (activePlatformsMask[mostEffectivePlatform])
            return data.GetOptimalPlatfrom(enemiesWeaponMask, availablePlatformsMask);
        else return mostEffectivePlatform;
    }

    private int GetOptimalWeapon(bool[] activeWeaponsMask)
    {
        int mostEffectiveWeapon = data.GetMostEffectiveWeapon(controller.targets, availableWeaponsMask);
        if (activeWeaponsMask[mostEffectiveWeapon])
            return data.GetOptimalWeapon(enemiesPlatformMask, availableWeaponsMask);
        else return mostEffectiveWeapon;
    }

    /// <summary>
    /// Summed effectivity against tracked enemy units decides whether the weapon or the platform
    /// structure is tried first; ties and no enemies favour the platform. A candidate is skipped
    /// when its main structure is owned or its chain is blocked, and the method returns false if
    /// both are skipped.
    /// </summary>
    private bool GetOptimalTechnologicalStructure(ref int structureIndex)
    {
        int platformIndex = GetOptimalPlatform(GetActivePlatformsMask());
        int weaponIndex = GetOptimalWeapon(GetActiveWeaponsMask());

        float weaponEfficiency = 0f;
        float platformEfficiency = 0f;
        for (int i = 0; i < enemyUnits.Count; i++)
        {
            Unit target = enemyUnits[i];
            weaponEfficiency += data.GetWeaponEffectivity(weaponIndex, target.platform.componentIndex);
            platformEfficiency += data.GetPlatfromEffectivity(platformIndex, target.weapon.componentIndex);
        }

        if (weaponEfficiency > platformEfficiency)
        {
            structureIndex = GetComponentMainStructure(faction.constructor.weapons[weaponIndex]);
            if (!CheckStructure(structureIndex) && GetRequiredStructure(ref structureIndex))
                return true;

            structureIndex = GetComponentMainStructure(faction.constructor.platforms[platformIndex]);
            if (!CheckStructure(structureIndex) && GetRequiredStructure(ref structureIndex))
                return true;
        }
        else
        {
            structureIndex = GetComponentMainStructure(faction.constructor.platforms[platformIndex]);
            if (!CheckStructure(structureIndex) && GetRequiredStructure(ref structureIndex))
                return true;

            structureIndex = GetComponentMainStructure(faction.constructor.weapons[weaponIndex]);
            if (!CheckStructure(structureIndex) && GetRequiredStructure(ref structureIndex))
                return true;
        }

        return false;
    }

    private int GetComponentMainStructure(UnitComponent component)
    {
        List<Structure> requiredStructrures = component.requiredStructrures;
        // The main structure is the last listed requirement; an empty list throws
        // ArgumentOutOfRangeException.
        return faction.constructor.GetStructureIndex(requiredStructrures[requiredStructrures.Count - 1]);
    }

    public void ResetOrderList()
    {
        orderList.Clear();
    }

    public void SetOrderList(List<Buildings> list)
    {
        orderList.Clear();
        // Copies the list, so later changes to the caller's list do not affect the queue.
        orderList.AddRange(list);
    }

    /// <summary>
    /// Null when the controller has no construction point, which makes UpdateModule skip building.
    /// </summary>
    public Platform GetOptimalPlatfrom()
    {
        ControlPoint point = controller.GetOptimalConstructionPoint();
        if (point != null)
            return point.GetOptimalCoveredPlatform();
        else
            return null;
    }
}
