using UnityEngine;

/// <summary>
/// Vector3 comparisons without square roots. A range is measured on the ground (x and z), a
/// distance in space, a quad range along each ground axis.
/// </summary>
public static class Utils {
	public static bool IsRangeLow(this Vector3 a, Vector3 b, float range) {
		float x = a.x - b.x;
		float z = a.z - b.z;
		return x * x + z * z < range * range;
	}

	public static bool IsRangeHigh(this Vector3 a, Vector3 b, float range) {
		float x = a.x - b.x;
		float z = a.z - b.z;
		return x * x + z * z > range * range;
	}

	public static bool IsDistanceLow(this Vector3 a, Vector3 b, float distance) {
		return (a - b).sqrMagnitude < distance * distance;
	}

	public static bool IsDistanceHigh(this Vector3 a, Vector3 b, float distance) {
		return (a - b).sqrMagnitude > distance * distance;
	}

	public static bool IsQuadRangeLow(this Vector3 a, Vector3 b, float range) {
		return Mathf.Abs(a.x - b.x) < range && Mathf.Abs(a.z - b.z) < range;
	}

	/// <summary>
	/// The point of the ray from pivot along direction that lies at the given height.
	/// </summary>
	public static Vector3 GetPointOnRay(Vector3 pivot, Vector3 direction, float height) {
		if (direction.y == 0f)
			return new Vector3(pivot.x, height, pivot.z);
		return pivot + direction * ((height - pivot.y) / direction.y);
	}
}
