/*
 * Holds the domination scenario's factions, research tree and maps, and picks maps so that each id
 * works through its least played ones first. GetRandomMap builds a pool for the requested tier and
 * player count, and counts how often each pool map appears in the history that PlayerPrefs keeps
 * for that id. It chooses at random among the lowest counts and appends the choice to that
 * history. When the pool is empty it falls back to GetMinPlayedMap, which looks over every map.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DominationGameData : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key for one id's history, e.g. id 3 gives "scenario.domination.3.maps". The
    /// stored array holds one map name per pick, so names repeat.
    /// </summary>
    private const string MAPS_DATA_FORMAT = "scenario.domination.{0}.maps";
    private const int DEFAULT_PLAYERS_COUNT = 2;

    public Faction[] factions;
    public List<Structure> researchTree;
    public List<Map> maps;
    public MapsSet[] mapsSets;

    public readonly string[] technologyDescription = new string[]
    {
        "Tracks Lab allows you to construct units on tracks platform. ##Tracks is a well armored platform, but quite slow.",
        "Cannon Lab allows you to construct units with cannons. ##Cannon has a good combination of damage and attack range against ground targets.",
        "Armory allows you to upgrade unit components.",
        "Auto Turret is a defensive structure which serves as a good protection against small enemy's troops.",
        "Air Factory allow you to construct air units. ##Aircraft is a great tactical units, but has quite weak armor.",
        "Rocket Lab allows you to construct units with rocket weapons. ##Rockets are the most powerful weapon against air units.",
        "Mech Lab allows you to construct units on bipedal platform. ##It is a high armored platform with average speed and ability to jump on cliffs.",
        "Laser Lab allows you to construct units with laser weapon. ##Laser is the most powerful weapon against heavy armored ground units."
    };

    public string tutorialMap = "Tutorial";

    public Structure GetTechnology(int index)
    {
        return researchTree[index];
    }

    public string GetTechnologyDescription(int index)
    {
        return technologyDescription[index];
    }

    /// <summary>
    /// Linear search by name where the first match wins; an unknown name yields 2.
    /// </summary>
    public int GetMaxPlayersOnMap(string mapName)
    {
        for (int index = 0; index < maps.Count; index++)
        {
            if (maps[index].name == mapName)
            {
                return maps[index].players;
            }
        }

        return DEFAULT_PLAYERS_COUNT;
    }

    public int GetFactionIndex(Faction faction)
    {
        for (int index = 0; index < factions.Length; index++)
        {
            if (factions[index] == faction)
            {
                return index;
            }
        }

        return -1;
    }

    /// <summary>
    /// Every research-tree entry at position techLevel or later counts as unavailable; e.g. 8
    /// entries and techLevel 3 give entries 3 to 7. The result holds each entry's index in the
    /// faction constructor's list, not in researchTree. A techLevel of 0 blocks every entry, and
    /// one at or past Count blocks none.
    /// </summary>
    public int[] GetUnavailableStructures(Faction faction, int techLevel)
    {
        List<int> indexes = new List<int>();
        for (int index = 0; index < researchTree.Count; index++)
        {
            if (index >= techLevel)
            {
                indexes.Add(faction.constructor.GetStructureIndex(researchTree[index]));
            }
        }

        return indexes.ToArray();
    }

    public Map GetRandomMap(int id, int tier, int players = DEFAULT_PLAYERS_COUNT)
    {
        // The tier is capped at the last set, so tier 5 with 3 sets uses set 2.
        List<Map> mapsPool = GetMapsPool(Mathf.Min(tier, mapsSets.Length - 1), players);
        Dictionary<string, int> mapWeights = GetPlayedMapsData(id, mapsPool);
        List<Map> leastPlayedMaps = new List<Map>();
        int minimalWeight = int.MaxValue;

        // An empty pool leaves minimalWeight at int.MaxValue, so no map is added below.
        foreach (KeyValuePair<string, int> weightData in mapWeights)
        {
            if (weightData.Value < minimalWeight)
            {
                minimalWeight = weightData.Value;
            }
        }

        for (int index = 0; index < mapsPool.Count; index++)
        {
            Map map = mapsPool[index];
            if (mapWeights[map.name] == minimalWeight)
            {
                leastPlayedMaps.Add(map);
            }
        }

        if (leastPlayedMaps.Count > 0)
        {
            // Random.Range with int bounds excludes the upper one, so each least-played map is
            // equally likely; e.g. weights A=2, B=1, C=1 pick B or C. Recording the pick makes
            // that map count one higher on the next call.
            Map map = leastPlayedMaps[UnityEngine.Random.Range(0, leastPlayedMaps.Count)];
            AddInitedMap(id, map.name);

            return map;
        }

        return GetMinPlayedMap(id, players);
    }


    [Serializable]
    public class MapsSet
    {
        public string name;
        public List<int> mapsIndexs;
    }

    [Serializable]
    public class Map
    {
        public string name;
        public int players;
    }

    //Private

    private Map GetMinPlayedMap(int id, int players = DEFAULT_PLAYERS_COUNT)
    {
        Map bestMap = null;
        Dictionary<string, int> mapWeights = GetPlayedMapsData(id, this.maps);
        int minimalWeight = int.MaxValue;

        for (int index = 0; index < this.maps.Count; index++)
        {
            Map map = this.maps[index];
            
            if (map.players >= players || mapWeights[map.name] < minimalWeight)
            {
                minimalWeight = mapWeights[map.name];
                bestMap = map;
            }
        }

        if (bestMap != null)
        {
            AddInitedMap(id, bestMap.name);
        }

        return bestMap;
    }

    /// <summary>
    /// Appends one name to the id's stored array, or creates a one-element array on first use.
    /// </summary>
    private void AddInitedMap(int id, string mapName)
    {
        string key = string.Format(MAPS_DATA_FORMAT, id);

        if (PlayerPrefs.HasKey(key))
        {
            List<string> maps = new List<string>(PlayerPrefsX.GetStringArray(key));
            maps.Add(mapName);
            
            PlayerPrefsX.SetStringArray(key, maps.ToArray());
        }
        else
        {
            PlayerPrefsX.SetStringArray(key, new string[] { mapName });
        }
    }

    /// <summary>
    /// Every given map starts at 0 so that unplayed maps still count, and history names outside the
    /// list are ignored. Duplicate map names in the list would make Dictionary.Add throw.
    /// </summary>
    private Dictionary<string, int> GetPlayedMapsData(int id, List<Map> maps)
    {
        Dictionary<string, int> mapWeights = new Dictionary<string, int>();
        string key = string.Format(MAPS_DATA_FORMAT, id);

        for (int index = 0; index < maps.Count; index++)
        {
            mapWeights.Add(maps[index].name, 0);
        }

        if (PlayerPrefs.HasKey(key))
        {
            string[] mapsMemory = PlayerPrefsX.GetStringArray(key);
            for (int index = 0; index < mapsMemory.Length; index++)
            {
                string mapName = mapsMemory[index];
                if (mapWeights.ContainsKey(mapName))
                {
                    mapWeights[mapName]++;
                }
            }
        }

        return mapWeights;
    }

    /// <summary>
    /// Keeps the tier's maps that hold at least players. If none qualify, it retries with the next
    /// tier; past the last tier it takes every map that fits, which may still be an empty list.
    /// E.g. players 4 with only 2-player maps in tier 0 moves on to tier 1.
    /// </summary>
    private List<Map> GetMapsPool(int tier, int players = DEFAULT_PLAYERS_COUNT)
    {
        List<Map> mapsPool = new List<Map>();
        for (int index = 0; index < mapsSets[tier].mapsIndexs.Count; index++)
        {
            int mapId = mapsSets[tier].mapsIndexs[index];
            if (maps[mapId].players >= players)
            {
                mapsPool.Add(maps[mapId]);
            }
        }

        if (mapsPool.Count > 0)
        {
            return mapsPool;
        }
        else
        {
            if (tier < mapsSets.Length - 1)
            {
                return GetMapsPool(tier + 1, players);
            }
            else
            {
                for (int index = 0; index < maps.Count; index++)
                {
                    if (maps[index].players >= players)
                    {
                        mapsPool.Add(maps[index]);
                    }
                }

                return mapsPool;
            }
        }
    }
}
