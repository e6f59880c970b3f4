/*
 * Holds inspector-set lists of factions and maps, each map with a name, icon and player count.
 */
using UnityEngine;

public class CustomGameData : MonoBehaviour
{
    public Faction[] factions;
    public Map[] maps;

    [System.Serializable]
    public class Map
    {
        public string name;
        public Texture icon;
        public int playersCount;
    }
}
