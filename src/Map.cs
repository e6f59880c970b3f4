using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The battle map of a scene: its control points, the AI's key points, start points, mini map
/// tiles and the lookups over them.
/// </summary>
public class Map : MonoBehaviour {
	public ControlPoint[] controlPoints;
	public KeyPoint[] keyPoints;
	public MapStartConfiguration startConfiguration;
	public MapTile[] tiles;
	public MiniMap miniMap;
	public Transform lightingTransform;

	/// <summary>
	/// The mineral points of the control points, in control point order (the sync ids of a match).
	/// </summary>
	public List<MineralPoint> mineralsPoint { get; private set; }

	public int maxPlayers {
		get { return startConfiguration.startPoints.Length; }
	}

	private static Map mapReference;

	public static Map Find() {
		if (mapReference == null) {
			mapReference = FindObjectOfType<Map>();
		}
		return mapReference;
	}

	void Awake() {
		mineralsPoint = new List<MineralPoint>();
		for (int i = 0; i < controlPoints.Length; i++) {
			if (controlPoints[i].mineralPoint != null) {
				mineralsPoint.Add(controlPoints[i].mineralPoint);
			}
		}

		// The AI asks key points for paths; they must be cached once, before the first question.
		for (int i = 0; i < keyPoints.Length; i++) {
			keyPoints[i].CachePaths(keyPoints);
		}
	}

	public ControlPoint GetStartPoint(int index) {
		return startConfiguration.startPoints[index];
	}

	/// <summary>
	/// The index in controlPoints of a player's start point, as GetControlPoint reads it back.
	/// </summary>
	public int GetStartPointIndexById(int playerId) {
		return Array.IndexOf(controlPoints, GetStartPoint(playerId));
	}

	public ControlPoint GetControlPoint(int index) {
		return controlPoints[index];
	}

	public KeyPoint GetKeyPoint(ControlPoint controlPoint) {
		for (int i = 0; i < keyPoints.Length; i++) {
			if (keyPoints[i].controlPoint == controlPoint) {
				return keyPoints[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The key point closest to position that the type can stand on: ground targets only use
	/// ground points, air targets any point.
	/// </summary>
	public KeyPoint GetKeyPoint(Vector3 position, Target.Type type) {
		KeyPoint closestPoint = null;
		float closestRange = Mathf.Infinity;
		for (int i = 0; i < keyPoints.Length; i++) {
			KeyPoint keyPoint = keyPoints[i];
			if (type == Target.Type.Air || keyPoint.type == Target.Type.Ground) {
				float range = (keyPoint.position - position).sqrMagnitude;
				if (range < closestRange) {
					closestRange = range;
					closestPoint = keyPoint;
				}
			}
		}
		return closestPoint;
	}

	/// <summary>
	/// The mineral point closest to position among the control points the faction holds.
	/// </summary>
	public MineralPoint GetMineralPoint(Faction faction, Vector3 position) {
		MineralPoint closestPoint = null;
		float closestRange = Mathf.Infinity;
		for (int i = 0; i < controlPoints.Length; i++) {
			ControlPoint controlPoint = controlPoints[i];
			if (controlPoint.faction == faction && controlPoint.mineralPoint != null) {
				float range = (controlPoint.mineralPoint.position - position).sqrMagnitude;
				if (range < closestRange) {
					closestRange = range;
					closestPoint = controlPoint.mineralPoint;
				}
			}
		}
		return closestPoint;
	}

	/// <summary>
	/// Platforms are addressed by control point index (x) and platform index in it (z).
	/// </summary>
	public Platform GetPlatform(int x, int z) {
		return controlPoints[x].platforms[z];
	}

	public bool FindStructure(Structure structure, ref int platformX, ref int platformZ) {
		for (int x = 0; x < controlPoints.Length; x++) {
			Platform[] platforms = controlPoints[x].platforms;
			for (int z = 0; z < platforms.Length; z++) {
				if (platforms[z].structure == structure) {
					platformX = x;
					platformZ = z;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The nav mesh point within radius of point, or point itself when there is none.
	/// </summary>
	public static Vector3 GetNavMeshPoint(Vector3 point, int areaMask, float radius) {
		GetNavMeshPoint(ref point, areaMask, radius);
		return point;
	}

	public static bool GetNavMeshPoint(ref Vector3 point, int areaMask, float radius) {
		NavMeshHit hit;
		if (NavMesh.SamplePosition(point, out hit, radius, areaMask)) {
			point = hit.position;
			return true;
		}
		return false;
	}
}
