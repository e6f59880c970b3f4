/*
 * Waypoint in a graph of key points linked by connections; each point is Ground or Air and may be
 * tied to a control point. CachePaths runs a shortest-path search from this point to each given
 * point and stores up to two results per destination. The first is the best path allowing Air
 * points; if that path passes through Air, the second is the best Ground-only path. GetPath and
 * GetPathLength read that cache, and the influence checks ask whether a faction owns the control
 * point here or at a direct neighbour. Editor gizmos draw the graph and, on selection, add missing
 * reverse links.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KeyPoint : AObject
{
    public Target.Type type;
    public ControlPoint controlPoint;
    public List<KeyPoint> connections;
    public List<List<KeyPath>> keyPaths;
    /// <summary>
    /// Maps each destination to its cached paths and is filled only by CachePaths. The Air-allowed
    /// path comes first, followed by the Ground-only path when one exists.
    /// </summary>
    private Dictionary<KeyPoint, List<KeyPath>> cachedMap = new Dictionary<KeyPoint, List<KeyPath>>();

    public bool IsConnected(KeyPoint keyPoint)
    {
        return connections.Contains(keyPoint);
    }

    /// <summary>
    /// True when the control point here or at any directly connected key point belongs to one of
    /// factions; points two links away don't count.
    /// </summary>
    public bool GetFactionInfluence(List<Faction> factions)
    {
        if (controlPoint != null && factions.Contains(controlPoint.faction))
        {
            return true;
        }

        for (int i = 0; i < connections.Count; i++)
        {
            if (connections[i].controlPoint != null && factions.Contains(connections[i].controlPoint.faction))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Passing null matches unowned control points, since their faction compares equal to null.
    /// </summary>
    public bool GetFactionInfluence(Faction faction)
    {
        if (controlPoint != null && controlPoint.faction == faction)
        {
            return true;
        }

        for (int i = 0; i < connections.Count; i++)
        {
            if (connections[i].controlPoint != null && connections[i].controlPoint.faction == faction)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// An Air request takes the first cached path, while a Ground request takes the first path
    /// whose type is Ground, so a route that needs Air gives Infinity. Throws KeyNotFoundException
    /// for a point that was never cached.
    /// </summary>
    public float GetPathLength(KeyPoint point, Target.Type type = Target.Type.Ground)
    {
        var paths = cachedMap[point];

        for (int i = 0; i < paths.Count; i++)
        {
            if (type == Target.Type.Air || paths[i].type == Target.Type.Ground)
            {
                return paths[i].length;
            }
        }
        return Mathf.Infinity;
    }

    /// <summary>
    /// Dijkstra-style search over connections, using Euclidean distance as edge cost and choosing
    /// the cheapest open point by linear scan. A Ground search only enters Ground points, though
    /// the start itself may be Air; an Air search enters any point. Returns null when finalPoint is
    /// unreachable, and a one-point path when finalPoint is this point.
    /// </summary>
    private KeyPath FindPath(KeyPoint finalPoint, Target.Type pathType = Target.Type.Air)
    {
        List<KeyPoint> openList = new List<KeyPoint>();
        List<KeyPoint> closedList = new List<KeyPoint>();

        Dictionary<KeyPoint, float> cost = new Dictionary<KeyPoint, float>();
        Dictionary<KeyPoint, KeyPoint> parent = new Dictionary<KeyPoint, KeyPoint>();

        cost.Add(this, 0);
        parent.Add(this, null);

        openList.Add(this);

        KeyPoint lowerCostPoint = null;

        while (openList.Count > 0)
        {

            float lowestCost = Mathf.Infinity;

            for (int i = 0; i < openList.Count; i++)
            {
                KeyPoint keyPoint = openList[i];
                float cost_g = cost[keyPoint];

                if (cost_g < lowestCost)
                {
                    lowestCost = cost_g;
                    lowerCostPoint = keyPoint;
                }
            }

            // The cheapest open point's cost can no longer drop, so stopping here yields the
            // shortest path.
            if (lowerCostPoint == finalPoint)
            {
                KeyPath keyPath = new KeyPath();
                KeyPoint father = lowerCostPoint;

                // Walks parents from the destination back to the start; AddPoint inserts at the
                // front, so the path ends up ordered from start to destination.
                while (father != null)
                {
                    keyPath.AddPoint(father);
                    father = parent[father];
                }

                return keyPath;
            }

            closedList.Add(lowerCostPoint);
            openList.Remove(lowerCostPoint);

            foreach (var connectedPoint in lowerCostPoint.connections)
            {
                // Skips self-links.
                if (connectedPoint != lowerCostPoint)
                {
                    if (connectedPoint.type == Target.Type.Ground || pathType == Target.Type.Air)
                    {
                        if (!closedList.Contains(connectedPoint))
                        {
                            var distToConnectedPoint = cost[lowerCostPoint] + Vector3.Distance(connectedPoint.position, lowerCostPoint.position);

                            // Relaxation keeps the cheaper route to an already open point.
                            // Example: a known cost of 4 against the current cost 2 plus an edge
                            // of 1 gives 3, so the parent switches.
                            if (openList.Contains(connectedPoint))
                            {
                                if (distToConnectedPoint < cost[connectedPoint])
                                {
                                    cost[connectedPoint] = distToConnectedPoint;
                                    parent[connectedPoint] = lowerCostPoint;
                                }
                            }
                            else
                            {
                                cost.Add(connectedPoint, distToConnectedPoint);
                                parent.Add(connectedPoint, lowerCostPoint);
                                openList.Add(connectedPoint);
                            }
                        }
                    }
                }
            }
        }

        return null;
    }

    public List<KeyPath> GetPaths(KeyPoint point)
    {
        return cachedMap[point];
    }

    public KeyPath GetPath(KeyPoint point, Target.Type type = Target.Type.Ground)
    {
        var paths = cachedMap[point];

        for (int i = 0; i < paths.Count; i++)
        {
            if (type == Target.Type.Air || paths[i].type == Target.Type.Ground)
            {
                return paths[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Dictionary.Add throws on a destination already cached, including a duplicate within points,
    /// so each destination can be cached only once. Unreachable destinations keep an empty list,
    /// which GetPath and GetPathLength answer with null and Infinity.
    /// </summary>
    public void CachePaths(KeyPoint[] points)
    {
        foreach (var finalPoint in points)
        {
            cachedMap.Add(finalPoint, new List<KeyPath>());

            var path = FindPath(finalPoint);

            if (path != null)
            {
                cachedMap[finalPoint].Add(path);

                // A Ground-only search is made only when the best path uses Air, since a
                // Ground-type path already serves both kinds of request.
                if (path.type == Target.Type.Air)
                {
                    path = FindPath(finalPoint, Target.Type.Ground);

                    if (path != null)
                    {
                        cachedMap[finalPoint].Add(path);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Also removes this point from each neighbour's list, so no one-way link is left behind.
    /// </summary>
    [ContextMenu("Remove Connections")]
    private void RemoveConnections()
    {
        for (int i = 0; i < connections.Count; i++)
        {
            connections[i].connections.Remove(this);
        }
        connections.Clear();
    }

    [ContextMenu("Remove Null Connection")]
    private void RemoveNullConnection()
    {
        // The index advances only when nothing was removed, because RemoveAt shifts the next item
        // into position i.
        for (int i = 0; i < connections.Count;)
        {
            if (connections[i] == null)
            {
                connections.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }

    [ContextMenu("Log Information")]
    void LogInformation()
    {
        foreach (var keyPoint in cachedMap.Keys)
        {
            Debug.Log(string.Format("<=== {0} ===>", keyPoint.name));
            foreach (var path in cachedMap[keyPoint])
            {
                Debug.Log(path.log);
            }
            Debug.Log("========================");
        }
    }

    private void OnDrawGizmos()
    {
        if (controlPoint != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(position, controlPoint.position);
            Gizmos.DrawWireCube(controlPoint.position, Vector3.one * 2);
        }

        Gizmos.color = type == Target.Type.Air ? Color.blue : Color.cyan;
        Gizmos.DrawSphere(position, 0.5f);
        if (connections != null)
        {
            for (int i = 0; i < connections.Count; i++)
            {
                var connectedPoint = connections[i];

                if (connectedPoint != null)
                {
                    Gizmos.color = connectedPoint.type == Target.Type.Air || type == Target.Type.Air ? Color.blue : Color.cyan;
                    Gizmos.DrawLine(connectedPoint.position, position);
                }

            }
        }
    }

    /// <summary>
    /// Selecting a point in the editor adds it to every neighbour that lacks it, making its links
    /// two-way; null entries are only logged.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (connections != null)
        {
            for (int i = 0; i < connections.Count; i++)
            {
                var connectedPoint = connections[i];

                if (connectedPoint != null)
                {
                    if (!connectedPoint.connections.Contains(this))
                    {
                        connectedPoint.connections.Add(this);
                    }
                }
                else
                {
                    Debug.Log("Null Connection");
                }
            }
        }

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(position, 1f);
    }

    /// <summary>
    /// Ordered key points from start to destination, with their summed length and a type that
    /// becomes Air once an Air point is added.
    /// </summary>
    [Serializable]
    public class KeyPath
    {
        public List<KeyPoint> points { get; private set; }

        public float length { get; private set; }

        public Target.Type type { get; private set; }

        /// <summary>
        /// Debug summary of rounded length, type and point names in order, as printed by
        /// LogInformation.
        /// </summary>
        public string log
        {
            get
            {
                string value = string.Format("L : {0}; A : {1}; P :", Mathf.RoundToInt(length), type);

                for (int j = 0; j < points.Count; j++)
                {
                    value += string.Format(" {0}", points[j].name);
                }

                return value;
            }
        }

        /// <summary>
        /// Orders paths by ascending length.
        /// </summary>
        public class LengthComparer : Comparer<KeyPath>
        {
            public override int Compare(KeyPath a, KeyPath b)
            {
                return a.length == b.length ? 0 : a.length < b.length ? -1 : 1;
            }
        }

        public KeyPath()
        {
            points = new List<KeyPoint>();
        }

        /// <summary>
        /// The point just before the destination, or null for paths with fewer than two points.
        /// </summary>
        public KeyPoint GetPenultPoint()
        {
            return points.Count > 1 ? points[points.Count - 2] : null;
        }

        /// <summary>
        /// The point after index, or null when index is the last position or beyond.
        /// </summary>
        public KeyPoint GetNextPoint(int index = 0)
        {
            return index + 1 < points.Count ? points[index + 1] : null;
        }

        /// <summary>
        /// Points are added back to front: length grows by the distance from the new point to the
        /// current first point, then the new point becomes first. Example: adding C, then B 3 units
        /// away, then A 4 units from B gives [A, B, C] with length 7.
        /// </summary>
        public void AddPoint(KeyPoint point)
        {
            if (points.Count > 0)
            {
                length += Vector3.Distance(points[0].position, point.position);
            }
            points.Insert(0, point);
            // The type only ever moves from Ground to Air.
            if (type == Target.Type.Ground && point.type == Target.Type.Air)
            {
                type = Target.Type.Air;
            }
        }

        /// <summary>
        /// Clears the caller's list and fills it with the positions after the first point, so the
        /// start is skipped.
        /// </summary>
        public void GetPoints(List<Vector3> list)
        {
            list.Clear();

            for (int i = 1; i < points.Count; i++)
            {
                list.Add(points[i].position);
            }
        }
    }
}
