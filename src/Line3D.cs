/*
 * Draws a flat strip of width between two world points as a four-vertex quad mesh. SetLine builds
 * the mesh on its first call and afterwards only moves the cached vertices; both paths shift each
 * end sideways by half the width and convert to local space.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class Line3D : AObject
{
	private MeshFilter meshFilterSource;
	private MeshFilter meshFilter
	{
		get {
			if(meshFilterSource == null){
				meshFilterSource = GetComponent<MeshFilter>();
			}

			return meshFilterSource;
		}
	}






	private Mesh meshCache;
	private Vector3[] vertices;





	public float width = 1f;
	public Vector3 lineNormal = Vector3.up;






	public void SetLine(Vector3 pointA, Vector3 pointB)
	{
		// The first call creates and assigns the mesh and allocates vertices; later calls reuse
		// both.
		if(meshCache == null)
		{
			meshCache = GenerateLineMesh(pointA, pointB);
			meshFilter.mesh = meshCache;

		}
		else
		{
			UpdateMesh(meshCache, pointA, pointB);
		}
	}





	private Mesh GenerateLineMesh(Vector3 pointA, Vector3 pointB)
	{
		Mesh mesh = new Mesh();



		Vector3 direction = (pointB - pointA).normalized;
		// Points arrive in world space and are stored in this object's local space.
		Matrix4x4 matrix = goTransform.worldToLocalMatrix;




		vertices = new Vector3[4];


		vertices[0] = matrix.MultiplyPoint( CalculateVertex(pointA, direction, -width/2, normal) );
		vertices[1] = matrix.MultiplyPoint( CalculateVertex(pointA, direction,  width/2, normal) );

		vertices[2] = matrix.MultiplyPoint( CalculateVertex(pointB, direction, -width/2, normal) );
		vertices[3] = matrix.MultiplyPoint( CalculateVertex(pointB, direction,  width/2, normal) );




		// Vertices 0 and 1 are the two sides at pointA, 2 and 3 those at pointB; the two triangles
		// cover the strip between them.
		int[] triangles = new int[6]
		{
			0, 2, 1,
			2, 3, 1
		};



		mesh.vertices = vertices;
		mesh.triangles = triangles;

		mesh.uv = new Vector2[4];
		mesh.colors = new Color[4];
		mesh.normals = new Vector3[4];



		// Replaces the zeroed normals assigned above.
		mesh.RecalculateNormals();

		return mesh;
	}

	private void UpdateMesh(Mesh mesh, Vector3 pointA, Vector3 pointB)
	{
		Vector3 direction = (pointB - pointA).normalized;
		Matrix4x4 matrix = goTransform.worldToLocalMatrix;



		vertices[0] = matrix.MultiplyPoint( CalculateVertex(pointA, direction, -width/2, normal) );
		vertices[1] = matrix.MultiplyPoint( CalculateVertex(pointA, direction,  width/2, normal) );

		vertices[2] = matrix.MultiplyPoint( CalculateVertex(pointB, direction, -width/2, normal) );
		vertices[3] = matrix.MultiplyPoint( CalculateVertex(pointB, direction,  width/2, normal) );


		mesh.vertices = vertices;
	}



	






	private Vector3 CalculateVertex(Vector3 location, Vector3 direction, float offset, Vector3 normal)
	{
		// Rotates direction 90 degrees per unit of normal about each axis: normal (0,1,0) turns
		// forward into right, so the offset goes sideways.
		return location + Quaternion.Euler(normal * 90) * direction * offset;
	}


}
