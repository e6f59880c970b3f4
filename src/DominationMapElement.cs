/*
 * Represents one zone on the domination campaign map. The zone's owner, resources, research and
 * assigned battle map are saved in PlayerPrefs under keys built from the scenario id and the zone
 * name. The in-memory faction and the view colours are set separately, by SetFaction and Reset.
 * Connections list neighbouring zones, and CheckFactionInfluence uses them to test whether a
 * faction owns this zone or one next to it. The nested comparer orders zones by path length to a
 * target through DominationMap, which lets the enemy controller expand outward from a start
 * location.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class DominationMapElement : InteractiveElement 
{
    /// <summary>
    /// Orders elements by ascending path length to targetElement, as the map reports it. Equal
    /// lengths compare as 0, so List.Sort leaves the relative order of tied elements unspecified.
    /// </summary>
    public class PathLenghtComparer : Comparer<DominationMapElement>
    {
        private DominationMap map;
        private DominationMapElement targetElement;

        public PathLenghtComparer(DominationMap map, DominationMapElement targetElement)
        {
            this.map = map;
            this.targetElement = targetElement;
        }

        public override int Compare(DominationMapElement a, DominationMapElement b)
        {
            var lengthA = map.GetPathLength(a, targetElement);
            var lengthB = map.GetPathLength(b, targetElement);

            return lengthA == lengthB ? 0 : (lengthA < lengthB ? -1 : 1);
        }
    }

    /// <summary>
    /// Each key embeds the scenario id and the zone name, so zoneName must be unique within a
    /// scenario or two zones would share saved state.
    /// </summary>
    private const string FACTION_FORMAT = "scenario.domination.{0}.element.{1}.faction";
    private const string RESOURCES_FORMAT = "scenario.domination.{0}.element.{1}.resources";
    private const string RESEARCH_FORMAT = "scenario.domination.{0}.element.{1}.research";
    private const string MAP_FORMAT = "scenario.domination.{0}.element.{1}.map";

    public string zoneName;
    public UIDominationMapElementView view;
    public List<DominationMapElement> connections;

    public int tier;
    public bool capital;

    /// <summary>
    /// Held only in memory; the saved owner is factionID, and DominationScreen.Show copies the
    /// saved value into this one.
    /// </summary>
    public Faction faction { get; private set; }

    public override Vector3 pivot { get { return position + Vector3.back * 10.0f; } }
    
    /// <summary>
    /// Defaults to 0 when unset, which is also a valid faction index; hasFaction tells the two
    /// cases apart.
    /// </summary>
    public int factionID { get { return PlayerPrefs.GetInt(string.Format(FACTION_FORMAT, DominationScenario.id, zoneName), 0); }
                           set { PlayerPrefs.SetInt(string.Format(FACTION_FORMAT, DominationScenario.id, zoneName), value); } }
    
    public int resources { get { return PlayerPrefs.GetInt(string.Format(RESOURCES_FORMAT, DominationScenario.id, zoneName), 0); }
                           set { PlayerPrefs.SetInt(string.Format(RESOURCES_FORMAT, DominationScenario.id, zoneName), value); } }
    
    public float research { get { return PlayerPrefs.GetFloat(string.Format(RESEARCH_FORMAT, DominationScenario.id, zoneName), 0f); } 
                            set { PlayerPrefs.SetFloat(string.Format(RESEARCH_FORMAT, DominationScenario.id, zoneName), value); } }

    public string mapName { get { return PlayerPrefs.GetString(string.Format(MAP_FORMAT, DominationScenario.id, zoneName)); }
                            set { PlayerPrefs.SetString(string.Format(MAP_FORMAT, DominationScenario.id, zoneName), value); } }

    public bool hasMap { get { return PlayerPrefs.HasKey(string.Format(MAP_FORMAT, DominationScenario.id, zoneName)); } }
    public bool hasFaction { get { return PlayerPrefs.HasKey(string.Format(FACTION_FORMAT, DominationScenario.id, zoneName)); } }

    /// <summary>
    /// Writes a zone's saved owner without needing an element instance; the in-memory faction and
    /// the view are left untouched.
    /// </summary>
    public static void SetFaction(string zoneName, int factionID)
    {
        PlayerPrefs.SetInt(string.Format(FACTION_FORMAT, DominationScenario.id, zoneName), factionID);
    }

    #region UnityLifecycle

    private void Start()
    {
        RegisterElement();
    }
    #endregion

    #region Public Methods 
    public void SetFaction(Faction factoin)
    {
        this.faction = factoin;
        view.SetColorScheme(factoin.colorSchemeId);
    }

    /// <summary>
    /// Clears only the in-memory owner and the tile colour; the saved PlayerPrefs values stay.
    /// </summary>
    public void Reset()
    {
        this.faction = null;
        view.ResetColorScheme();
    }

    public void SetDisable(bool value)
    {
        disable = value;
        view.SetDisabled(value);
    }

    public override void SetSelect(bool value)
    {
        view.SetSelected(value);
    }
    
    /// <summary>
    /// True when the faction owns this zone or any directly connected zone. With a null faction it
    /// matches an unowned zone or any unowned neighbour.
    /// </summary>
    public bool CheckFactionInfluence(Faction faction)
    {
        if (this.faction == faction)
        {
            return true;
        }

        for (int i = 0; i < connections.Count; i++)
        {
            if (connections[i].faction == faction)
            {
                return true;
            }
        }
        return false;
    }

    #endregion

    #region Gizmos

    /// <summary>
    /// Besides drawing, adds this element to each neighbour's connections when it is missing, so
    /// viewing it in the editor makes every link two-way.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(pivot, bound);

        if (connections != null)
        {
            Gizmos.color = Color.yellow;
            for (int i = 0; i < connections.Count; i++)
            {
                var element = connections[i];
                if (element != null)
                {
                    if (!element.connections.Contains(this))
                    {
                        element.connections.Add(this);
                    }
                    Gizmos.DrawLine(element.position, position);
                }
                else
                {
                    Debug.Log(name + " : Null connection");
                }
            }
        }
    }

    #endregion
}
