/*
 * Builds the minimap by merging every map tile's minimap mesh, each placed by its own matrix, into
 * one mesh. It also converts minimap points to world points through the minimap camera.
 */
using UnityEngine;

public class MiniMap : MonoBehaviour
{
	public Camera miniMapCamera;
	public MeshFilter meshFilter;

	private Transform cameraTransform;
	private float mapSize;

	void Start()
	{
		var map = Map.Find();
		if (map != null)
		{
			var tiles = map.tiles;

			var mesh = new Mesh();

			var combineInstances = new CombineInstance[tiles.Length];
			for (var i = 0; i < combineInstances.Length; i++)
			{
				combineInstances[i].mesh = tiles[i].GetMiniMapMesh();
				combineInstances[i].transform = tiles[i].GetMiniMapWorldMatrix();
			}

			mesh.CombineMeshes(combineInstances);
			meshFilter.mesh = mesh;
		}
	}

	public Vector3 GetWorldPoint(Vector2 miniMapPoint)
	{
		if (cameraTransform == null)
		{
			cameraTransform = miniMapCamera.transform;	
			mapSize = miniMapCamera.orthographicSize;
		}

		// Coordinates scale by the orthographic size, which is read only once. With size 50, the
		// point (0.5, -0.2) maps to camera-local (25, -10, 0).
		return cameraTransform.TransformPoint(new Vector3(miniMapPoint.x*mapSize, miniMapPoint.y*mapSize, 0));
	}
}
