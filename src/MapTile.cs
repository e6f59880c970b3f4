using UnityEngine;

/// <summary>
/// A piece of the map's ground; the mini map draws its mesh where the tile lies.
/// </summary>
public class MapTile : MonoBehaviour {
	public Mesh miniMapMesh;

	public Mesh GetMiniMapMesh() {
		return miniMapMesh;
	}

	public Matrix4x4 GetMiniMapWorldMatrix() {
		return transform.localToWorldMatrix;
	}
}
