using UnityEngine;

/// <summary>
/// Something that clears the fog of war within its range around its position.
/// </summary>
public interface FogDispeller {
	float GetRange();
	Vector3 GetPosition();
}
