/*
 * Map of domination zones joined into a graph. Showing or hiding it cascades to every element's
 * view, Reset resets every element, and CaptureZone hands a zone name and faction id to
 * DominationMapElement. GetPathLength searches the connections breadth-first. The nested
 * serializable classes group elements into areas and hold sets of resource and research values.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DominationMap : UIElement
{
    [System.Serializable]
    public class DominationMapArea
    {
        public List<DominationMapElement>   elements;
    }
    [System.Serializable]
    public class MapResourcesSet
    {
        public List<MapResources>   elements;
    }
    [System.Serializable]
    public class MapResources
    {
        public int      resources;
        public float    research;
    }

    public List<DominationMapElement>   elements;
    public List<DominationMapArea>      areas;
    public List<MapResourcesSet>        resourcesSets;
    public List<DominationMapElement>   startLocations;

    //-------------------------------------------------------------------------------------------------
    public override bool show
    {
        get
        {
            return base.show;
        }
        set
        {
            base.show = value;

            for( int i = 0; i < elements.Count; i++ )
            {
                elements[i].view.show = value;
            }
        }
    }
    //-------------------------------------------------------------------------------------------------
    public void Reset()
    {
        for( int i = 0; i < elements.Count; i++ )
        {
            elements[i].Reset();
        }
    }
    //-------------------------------------------------------------------------------------------------
    public static void CaptureZone( string zoneName, int factionID )
    {
        DominationMapElement.SetFaction( zoneName, factionID );
    }

    //-------------------------------------------------------------------------------------------------
    public int GetPathLength( DominationMapElement elementA, DominationMapElement elementB )
    {
        // closedList holds expanded elements and openedList is the queue. Taking index 0 each time
        // makes the search breadth-first, so elementB is first reached along a shortest path.
        var closedList = new List<DominationMapElement>();
        var openedList = new List<DominationMapElement>();

        var pastElements = new Dictionary<DominationMapElement, DominationMapElement>();

        openedList.Add( elementA );
        pastElements.Add( elementA, null );

        DominationMapElement current = null;

        while( openedList.Count > 0 )
        {
            current = openedList[0];

            if ( current != elementB )
            {
                foreach( var child in current.connections )
                {
                    if ( !closedList.Contains( child ) && !openedList.Contains( child ) )
                    {
                        openedList.Add( child );
                        // Each element is queued at most once, so this Add never meets a duplicate
                        // key; the stored value is the element it was reached from.
                        pastElements.Add( child, current );
                    }
                }
                
                openedList.Remove( current );
                closedList.Add( current );
            }
            else
            {
                // The count is of elements on the path, both ends included. For A-B-C it walks C,
                // B, A and returns 3, and elementA equal to elementB returns 1.
                var len = 0;
                var child = current;
                while( child != null )
                {
                    len++;
                    child = pastElements[child];
                }
                return len;
            }
        }

        // 0 means elementB cannot be reached from elementA.
        return 0;
    }
}
