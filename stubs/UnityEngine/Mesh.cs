// Stand-in for the Unity engine: Mesh, a holder of its arrays (copied in and out, as in Unity).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Swaps in whole arrays instead of editing them in place, so the copy constructor can share
	/// arrays with its source. RecalculateBounds runs whenever triangles are set or meshes are
	/// combined.
	/// </summary>
	public class Mesh : Object
	{
		Vector3[] meshVertices = new Vector3[0];
		Vector3[] meshNormals = new Vector3[0];
		Vector2[] meshUv = new Vector2[0];
		Color[] meshColors = new Color[0];
		int[] meshTriangles = new int[0];
		internal MeshFilter instanceOf; // the filter that made this copy for its own `mesh`

		public Mesh() { }

		internal Mesh(Mesh source) {
			objectName = source.objectName;
			meshVertices = source.meshVertices;
			meshNormals = source.meshNormals;
			meshUv = source.meshUv;
			meshColors = source.meshColors;
			meshTriangles = source.meshTriangles;
			bounds = source.bounds;
		}

		public Vector3[] vertices {
			get { return (Vector3[])meshVertices.Clone(); }
			set { meshVertices = (Vector3[])value.Clone(); }
		}

		/// <summary>
		/// This property is write-only here, while Unity's Mesh also returns a copy of the normals
		/// on read, and likewise of uv and triangles.
		/// </summary>
		public Vector3[] normals {
			set { meshNormals = (Vector3[])value.Clone(); }
		}

		public Vector2[] uv {
			set { meshUv = (Vector2[])value.Clone(); }
		}

		public Color[] colors {
			get { return (Color[])meshColors.Clone(); }
			set { meshColors = (Color[])value.Clone(); }
		}

		// setting the triangles recalculates the bounds, as in Unity
		public int[] triangles {
			set {
				meshTriangles = (int[])value.Clone();
				RecalculateBounds();
			}
		}

		public int vertexCount { get { return meshVertices.Length; } }

		public Bounds bounds { get; set; }

		public void RecalculateBounds() {
			if (meshVertices.Length == 0) {
				bounds = new Bounds();
				return;
			}
			Vector3 min = meshVertices[0], max = meshVertices[0];
			foreach (Vector3 v in meshVertices) {
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		// each vertex gets the normalized sum of the normals of the triangles around it
		public void RecalculateNormals() {
			var n = new Vector3[meshVertices.Length];
			for (int i = 0; i + 2 < meshTriangles.Length; i += 3) {
				int a = meshTriangles[i], b = meshTriangles[i + 1], c = meshTriangles[i + 2];
				Vector3 face = Vector3.Cross(meshVertices[b] - meshVertices[a], meshVertices[c] - meshVertices[a]);
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++)
				n[i] = n[i].normalized;
			meshNormals = n;
		}

		// all into one sub-mesh, each mesh's points moved by its matrix
		public void CombineMeshes(CombineInstance[] combine) {
			var vertices = new List<Vector3>();
			var normals = new List<Vector3>();
			var uv = new List<Vector2>();
			var colors = new List<Color>();
			var triangles = new List<int>();
			foreach (CombineInstance ci in combine) {
				Mesh m = ci.mesh;
				if (m == null)
					continue;
				int offset = vertices.Count;
				foreach (Vector3 v in m.meshVertices)
					vertices.Add(ci.transform.MultiplyPoint(v));
				foreach (Vector3 v in m.meshNormals)
					normals.Add(ci.transform.MultiplyVector(v).normalized);
				uv.AddRange(m.meshUv);
				colors.AddRange(m.meshColors);
				foreach (int t in m.meshTriangles)
					triangles.Add(t + offset);
			}
			meshVertices = vertices.ToArray();
			meshNormals = normals.Count == vertices.Count ? normals.ToArray() : new Vector3[0];
			meshUv = uv.Count == vertices.Count ? uv.ToArray() : new Vector2[0];
			meshColors = colors.Count == vertices.Count ? colors.ToArray() : new Color[0];
			meshTriangles = triangles.ToArray();
			RecalculateBounds();
		}
	}
}
