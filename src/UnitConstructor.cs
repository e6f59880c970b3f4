/*
 * Builds a faction's units, harvesters and structures, and their avatar versions, from the prefabs
 * set on this component, and answers cost and availability queries for unit designs. Init must run
 * before any Construct call, because every built object is initialised with the stored faction. A
 * unit design is a platformIndex into platforms plus a weaponIndex into that platform's own
 * weapons list. The same pair drives construction, GetUnitParams and GetRequiredStructures.
 * Structure builds report through onStructureConstructed, either at once when forced or later
 * through the structure's completion event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UnitConstructor : MonoBehaviour
{
    /// <summary>
    /// Result of GetUnitParams for one platform and weapon pair. Combined fields are sums of the
    /// two parts, while damage and weaponType come from the weapon alone.
    /// </summary>
    public struct UnitParams
    {
        public Target.Type type;

        public int weaponIndex;
        public int platformIndex;

        public int price;
        public int supply;

        public float constructTime;

        public float damage;
        public float health;
        public float speed;

        public UnitWeapon.Type weaponType;

        public List<Structure> requiredStructure;
    }

    public Unit unitPrefab;
    public UnitPlatform[] platforms;
    public Harvester harvesterPrefab;
    public Structure[] structures;

    public event Action<UnitConstructor, Structure> onStructureConstructed;
    public event Action<UnitConstructor, Unit> onUnitConstructed;

    /// <summary>
    /// Indices into structures that are blocked. It stays null until SetUnavailableStructures is
    /// first called, and null means every structure is available.
    /// </summary>
    public List<int> unavailableStructures { get; private set; }

    /// <summary>
    /// Exposes the first platform's weapons only, so CheckWeaponAvailability reads its weaponIndex
    /// against platform 0. Null when platforms is empty.
    /// </summary>
    public UnitWeapon[] weapons { get { return platforms.Length > 0 ? platforms[0].weapons : null; } }

    private Faction faction;

    public void Init(Faction faction)
    {
        this.faction = faction;
    }

    /// <summary>
    /// The weapon is chosen from the weapons of the platform selected by platformIndex. Both parts
    /// go to unit.Init before onUnitConstructed fires, so listeners receive a fully set-up unit.
    /// </summary>
    public Unit ConstructUnit(Vector3 position, Quaternion rotation, int platformIndex, int weaponIndex)
    {
        Unit unit = unitPrefab.Instantiate<Unit>(position, rotation);

        UnitPlatform unitPlatform = platforms[platformIndex].Instantiate<UnitPlatform>(unit);
        UnitWeapon unitWeapon = unitPlatform.weapons[weaponIndex].Instantiate<UnitWeapon>(unit);

        unit.Init(faction, unitPlatform, unitWeapon);

        if (onUnitConstructed != null)
            onUnitConstructed(this, unit);

        return unit;
    }

    /// <summary>
    /// Builds the same way as ConstructUnit but from the avatar prefab, and raises no
    /// onUnitConstructed event.
    /// </summary>
    public UnitAvatar ConstructUnitAvatar(Vector3 position, Quaternion rotation, int platformIndex, int weaponIndex)
    {
        UnitAvatar unit = unitPrefab.avatar.Instantiate<UnitAvatar>(position, rotation);

        UnitPlatform unitPlatform = platforms[platformIndex].Instantiate<UnitPlatform>(unit);
        UnitWeapon unitWeapon = unitPlatform.weapons[weaponIndex].Instantiate<UnitWeapon>(unit);

        unit.Init(faction, unitPlatform, unitWeapon);

        return unit;
    }

    public HarvesterAvatar ConstructHarvesterAvatar(Vector3 position, Quaternion rotation)
    {
        HarvesterAvatar harvester = harvesterPrefab.avatar.Instantiate<HarvesterAvatar>(position, rotation);

        harvester.Init(faction);

        return harvester;
    }

    public Harvester ConstructHarvester(Vector3 position, Quaternion rotation)
    {
        Harvester harvester = harvesterPrefab.Instantiate<Harvester>(position, rotation);

        harvester.Init(faction);

        return harvester;
    }

    /// <summary>
    /// A forced build raises onStructureConstructed immediately. Otherwise the handler is attached
    /// to the avatar's onConstructionCompleted, and the event fires once construction finishes.
    /// </summary>
    public StructureAvatar ConstructStructureAvatar(Platform platform, int structureIndex, bool forced = false)
    {
        StructureAvatar structure = structures[structureIndex].avatar.Instantiate<StructureAvatar>(platform.position, platform.rotation);

        structure.Construct(platform, faction, forced);

        if (forced)
        {
            if (onStructureConstructed != null)
                onStructureConstructed(this, structure);
        }
        else
        {
            structure.onConstructionCompleted += OnStructureConstructionCompleted;
        }

        return structure;
    }

    public Structure ConstructStructure(Platform platform, int structureIndex, bool forced = false)
    {
        Structure structure = structures[structureIndex].Instantiate<Structure>(platform.position, platform.rotation);

        structure.Construct(platform, faction, forced);

        if (forced)
        {
            if (onStructureConstructed != null)
                onStructureConstructed(this, structure);
        }
        else
        {
            structure.onConstructionCompleted += OnStructureConstructionCompleted;
        }

        return structure;
    }

    /// <summary>
    /// Merges the platform's and then the weapon's requirement lists, skipping duplicates, and
    /// returns what faction.GetRequiredStructrures gives for the merged list. For example, a
    /// platform needing [A, B] and a weapon needing [B, C] give [A, B, C].
    /// </summary>
    public List<Structure> GetRequiredStructures(int platformIndex, int weaponIndex)
    {
        List<Structure> requiredStructure = new List<Structure>();

        UnitPlatform unitPlatform = platforms[platformIndex];
        UnitWeapon unitWeapon = unitPlatform.weapons[weaponIndex];

        for (int i = 0; i < unitPlatform.requiredStructrures.Count; i++)
        {
            Structure structure = unitPlatform.requiredStructrures[i];

            if (!requiredStructure.Contains(structure))
                requiredStructure.Add(structure);
        }

        for (int i = 0; i < unitWeapon.requiredStructrures.Count; i++)
        {
            Structure structure = unitWeapon.requiredStructrures[i];

            if (!requiredStructure.Contains(structure))
                requiredStructure.Add(structure);
        }

        return faction.GetRequiredStructrures(requiredStructure);
    }

    /// <summary>
    /// Price, construction time, supply, speed and health are sums of the weapon and platform
    /// values, so weapon price 100 plus platform price 150 gives 250. Supply is rounded to an int,
    /// and damage is the weapon's dps only.
    /// </summary>
    public UnitParams GetUnitParams(int platformIndex, int weaponIndex)
    {
        UnitPlatform unitPlatform = platforms[platformIndex];
        UnitWeapon unitWeapon = unitPlatform.weapons[weaponIndex];

        return new UnitParams
        {
            type = unitPlatform.type,
            weaponIndex = weaponIndex,
            platformIndex = platformIndex,
            price = unitWeapon.price + unitPlatform.price,
            constructTime = unitWeapon.constructionTime + unitPlatform.constructionTime,
            supply = Mathf.RoundToInt(unitWeapon.supply + unitPlatform.supply),
            requiredStructure = GetRequiredStructures(platformIndex, weaponIndex),

            damage = unitWeapon.dps,
            weaponType = unitWeapon.type,

            speed = unitPlatform.speed + unitWeapon.speed,
            health = unitPlatform.health + unitWeapon.health
        };
    }

    public int GetStructurePrice(int index)
    {
        return structures[index].price;
    }

    public Structure GetStructureByIndex(int index)
    {
        return structures[index];
    }

    /// <summary>
    /// Matches by name rather than by reference, so any object whose name equals a prefab's
    /// resolves to that prefab's index. Returns -1 when nothing matches.
    /// </summary>
    public int GetStructureIndex(Structure structure)
    {
        for (int i = 0; i < structures.Length; i++)
        {
            if (structures[i].name == structure.name)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Appends to the blocked list, creating it on first use. Duplicates are kept, and a call with
    /// no arguments still creates an empty list.
    /// </summary>
    public void SetUnavailableStructures(params int[] list)
    {
        if (unavailableStructures == null)
            unavailableStructures = new List<int>();

        unavailableStructures.AddRange(list);
    }

    public bool CheckStructureAvailability(int structureIndex)
    {
        if (unavailableStructures == null)
            return true;

        if (unavailableStructures.Contains(structureIndex))
            return false;

        return true;
    }

    /// <summary>
    /// A platform is unavailable when any structure it requires is blocked. A requirement not found
    /// in structures gives index -1, which counts as available unless -1 itself was blocked.
    /// </summary>
    public bool CheckPlatformAvailability(int platformIndex)
    {
        UnitPlatform unitPlatform = platforms[platformIndex];

        for (int i = 0; i < unitPlatform.requiredStructrures.Count; i++)
        {
            Structure structure = unitPlatform.requiredStructrures[i];

            if (!CheckStructureAvailability(GetStructureIndex(structure)))
                return false;
        }

        return true;
    }

    public bool CheckWeaponAvailability(int weaponIndex)
    {
        UnitWeapon unitWeapon = weapons[weaponIndex];

        for (int i = 0; i < unitWeapon.requiredStructrures.Count; i++)
        {
            Structure structure = unitWeapon.requiredStructrures[i];

            if (!CheckStructureAvailability(GetStructureIndex(structure)))
                return false;
        }

        return true;
    }

    private void OnStructureConstructionCompleted(Structure structure)
    {
        // Unsubscribing first means each structure reports through this handler at most once.
        structure.onConstructionCompleted -= OnStructureConstructionCompleted;

        if (onStructureConstructed != null)
            onStructureConstructed(this, structure);
    }
}
