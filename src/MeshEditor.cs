using UnityEngine;

/// <summary>
/// Shapes a UI background mesh to a size (UI world units).
/// </summary>
public class MeshEditor : MonoBehaviour {
	public Vector2 size;
}
