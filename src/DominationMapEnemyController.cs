/*
 * Advances one computer-controlled faction by at most one zone per campaign session. The last
 * session processed for each enemy is saved in PlayerPrefs. When the scenario session is newer,
 * the enemy claims the unowned zone nearest its start location that touches territory it already
 * owns.
 */
using UnityEngine;
using System.Collections.Generic;

public class DominationMapEnemyController : MonoBehaviour 
{
    private const string SESSION_FORMAT = "scenario.domination.{0}.emeny.{1}.session";

    public DominationGameData data;
    public DominationMap dominationMap;
    
    public void UpdateEnemyLogic(int enemyId)
    {
        var sessionKey = string.Format(SESSION_FORMAT, DominationScenario.id, enemyId);
        var enemySession = PlayerPrefs.GetInt(sessionKey, 0);

        if (DominationScenario.session > enemySession)
        {
            var faction = data.factions[enemyId];
            var startElement = dominationMap.startLocations[enemyId];
            var elements = new List<DominationMapElement>(dominationMap.elements);
            
            elements.Sort(new DominationMapElement.PathLenghtComparer(dominationMap, startElement));

            for (int i = 0; i < elements.Count; i++)
            {
                var element = elements[i];

                // Elements are sorted nearest-first, so the first unowned zone next to this
                // faction is the closest reachable one; the session is recorded even when no zone
                // qualifies.
                if (element.faction == null && element.CheckFactionInfluence(faction))
                {
                    element.SetFaction(faction);
                    element.factionID = enemyId;
                    break;
                }
            }
            PlayerPrefs.SetInt(sessionKey, DominationScenario.session);           
        }
    }
}
