/*
 * Draws up to raysCount laser beams as flat quads in one mesh built at Awake. Each LaserRay owns
 * four slots of the shared vertex array and writes its beam's corners there. Cast updates some
 * rays, uploads the whole array and shows the renderer; Hide collapses every quad to the origin
 * and hides the renderer. Beam width follows widthAnimationCurve over a timer that advances with
 * each Cast call.
 */
using UnityEngine;

public class LaserEffect : AObject
{
    /// <summary>
    /// Holds the indexes of its four vertices, the transform that turns world points into mesh
    /// space, and a facing normal fixed when the ray is created.
    /// </summary>
    private class LaserRay
    {
        private Vector3 normal;
        private int[] indexes;
        private Transform transform;

        public LaserRay(int[] indexes, Transform transform, Vector3 normal)
        {
            this.indexes = indexes;
            this.transform = transform;
            this.normal = normal;
        }

        /// <summary>
        /// Corners 0 and 1 sit either side of pointA, and corners 2 and 3 either side of pointB.
        /// Points arrive in world space and are converted because mesh vertices are local to the
        /// transform.
        /// </summary>
        public void Cast(Vector3 pointA, Vector3 pointB, float width, Vector3[] vertices)
        {
            Vector3 direction = (pointB - pointA).normalized;
            Matrix4x4 localSpaceMatrix = transform.worldToLocalMatrix;

            vertices[indexes[0]] = localSpaceMatrix.MultiplyPoint(CalculateVertex(pointA, direction, -width / 2.0f, normal));
            vertices[indexes[1]] = localSpaceMatrix.MultiplyPoint(CalculateVertex(pointA, direction, width / 2.0f, normal));
            vertices[indexes[2]] = localSpaceMatrix.MultiplyPoint(CalculateVertex(pointB, direction, -width / 2.0f, normal));
            vertices[indexes[3]] = localSpaceMatrix.MultiplyPoint(CalculateVertex(pointB, direction, width / 2.0f, normal));
        }

        /// <summary>
        /// Four coincident vertices make zero-area triangles, so the beam draws nothing.
        /// </summary>
        public void Hide(Vector3[] vertices)
        {
            vertices[indexes[0]] = Vector3.zero;
            vertices[indexes[1]] = Vector3.zero;
            vertices[indexes[2]] = Vector3.zero;
            vertices[indexes[3]] = Vector3.zero;
        }

        // Private

        private Vector3 CalculateVertex(Vector3 location, Vector3 direction, float offset, Vector3 normal)
        {
            return location + Vector3.Cross(normal, direction).normalized * offset / 2.0f;
        }
    }

    /// <summary>
    /// Read only in Awake; changing it later does not resize the mesh.
    /// </summary>
    public int raysCount = 2;
    public MeshRenderer meshRenderer;
    public MeshFilter meshFilter;
    public Bounds bounds;
    public AnimationCurve widthAnimationCurve;

    private Vector3[] vertices;
    private LaserRay[] rays;
    private Mesh mesh;

    private float timer;

    void Awake()
    {
        GenerateMesh(raysCount);
    }

    /// <summary>
    /// Points are read in pairs, start then end, one pair per ray: 4 points drive rays 0 and 1, and
    /// an odd last point is dropped. Rays not covered keep their previous vertices.
    /// </summary>
    public void Cast(params Vector3[] points)
    {
        int raysCount = points.Length / 2;
        // PingPong runs the curve input from 0 to 1 and back every two seconds, e.g. timer 1.3
        // gives 0.7. Each Cast call advances the timer, so two calls in one frame move it twice.
        float width = widthAnimationCurve.Evaluate(Mathf.PingPong(timer += Time.deltaTime, 1.0f));

        for (int index = 0; index < raysCount; index++)
        {
            rays[index].Cast(points[index * 2], points[index * 2 + 1], width, vertices);
        }

        mesh.vertices = vertices;
        meshRenderer.enabled = true;
    }

    public void Cast(int id, Vector3 pointA, Vector3 pointB)
    {
        float width = widthAnimationCurve.Evaluate(Mathf.PingPong(timer += Time.deltaTime, 1.0f));
        rays[id].Cast(pointA, pointB, width, vertices);

        mesh.vertices = vertices;
        meshRenderer.enabled = true;
    }

    public void Hide()
    {
        for (int index = 0; index < rays.Length; index++)
        {
            rays[index].Hide(vertices);
        }

        mesh.vertices = vertices;
        meshRenderer.enabled = false;
    }

    private void GenerateMesh(int raysCount)
    {
        mesh = new Mesh();
        vertices = new Vector3[4 * raysCount];

        int[] triangles = new int[6 * raysCount];
        for (int index = 0; index < raysCount; index++)
        {
            int triangleId = index * 6;
            int vertexId = index * 4;

            // The two triangles, over corners 0, 2, 1 and 2, 3, 1, share the diagonal between
            // corners 1 and 2.
            triangles[triangleId + 0] = vertexId + 0;
            triangles[triangleId + 1] = vertexId + 2;
            triangles[triangleId + 2] = vertexId + 1;
            triangles[triangleId + 3] = vertexId + 2;
            triangles[triangleId + 4] = vertexId + 3;
            triangles[triangleId + 5] = vertexId + 1;
        }

        Vector2[] uv = new Vector2[4 * raysCount];
        for (int index = 0; index < raysCount; index++)
        {
            int vertexId = index * 4;

            // u runs from 0 at the start point to 1 at the end, and v from 0 to 1 across the
            // width.
            uv[vertexId] = new Vector2(0, 0);
            uv[vertexId + 1] = new Vector2(0, 1);
            uv[vertexId + 2] = new Vector2(1, 0);
            uv[vertexId + 3] = new Vector2(1, 1);
        }

        // Taken from the main camera once, so every ray keeps this facing even if the camera later
        // turns.
        Vector3 normal = -Camera.main.transform.forward;

        Vector3[] normals = new Vector3[vertices.Length];

        for (int index = 0; index < normals.Length; index++)
        {
            normals[index] = normal;
        }

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.colors = new Color[vertices.Length];
        mesh.bounds = bounds;
        mesh.normals = normals;
        meshFilter.mesh = mesh;

        rays = new LaserRay[raysCount];
        for (int index = 0; index < raysCount; index++)
        {
            int[] indexes = new int[4];
            int vertexId = index * 4;

            indexes[0] = vertexId + 0;
            indexes[1] = vertexId + 1;
            indexes[2] = vertexId + 2;
            indexes[3] = vertexId + 3;

            // Ray number index gets vertex slots index*4 through index*4+3.
            rays[index] = new LaserRay(indexes, goTransform, normal);
        }
    }

    void OnDestroy()
    {
        // The mesh was made at run time, so it goes with its owner.
        Destroy(mesh);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;

        Gizmos.DrawWireCube(position + bounds.center, bounds.size);
    }
}
