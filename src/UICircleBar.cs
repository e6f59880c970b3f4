/*
 * Draws a flat ring mesh of colored segments as a circular progress bar, lying in the XZ plane
 * around the local Y axis. OnEnable builds the mesh once in the first color and caches its color
 * array. SetProgress then recolors it segment by segment: the leading share gets firstColor, the
 * rest gets secondColor, and the array is written back to the mesh.
 */
using UnityEngine;

//--------------------------------------------------------------------------------
[RequireComponent( typeof(MeshFilter) )]
[RequireComponent( typeof(MeshRenderer) )]
public class UICircleBar : AObject
{
    private Mesh mesh;
    private Color[] colors;

    // The mesh is built full, so the progress it shows starts at 1.
    private float progress = 1f;

    //--------------------------------------------------------------------------------
    private Renderer circleRendererReference;
    /// <summary>
    /// The renderer is looked up on first use and cached.
    /// </summary>
    private Renderer circleRenderer
    {
        get
        {
            if (circleRendererReference == null)
            {
                circleRendererReference = GetComponent<Renderer>();
            }
            return circleRendererReference;
        }
    }

    public Material material
    {
        // Reading goes through Renderer.material, which in Unity gives this renderer its own
        // instance, while writing sets sharedMaterial.
        get { return circleRenderer.material; }
        set
        {
            circleRenderer.sharedMaterial = value;
        }
    }

    //--------------------------------------------------------------------------------
    public virtual bool visible
    {
        get { return circleRenderer.enabled; }
        set { circleRenderer.enabled = value; }
    }

    //--------------------------------------------------------------------------------
    public int segments = 32;
    public float radius = 1f;
    public float width = 0.2f;
    public Color firstColor = Color.white;
    public Color secondColor = Color.black;

    //--------------------------------------------------------------------------------------
    void OnEnable()
    {
        if ( mesh == null )
        {
            // Segment count, radius and width are used only when a mesh is generated, so changing
            // them afterwards does not rebuild this mesh.
            mesh = GenerateMesh(radius, width, segments, firstColor);
            colors = mesh.colors;

            GetComponent<MeshFilter>().mesh = mesh;
        }
    }

    public void SetProgress( float value )
    {
        if ( progress != value )
        {
            progress = value;

            // Before OnEnable has built the mesh, only the value is stored.
            if ( mesh != null )
            {
                // Progress is clamped to 0..1 and truncated: with 32 segments, 0.5 colors 16 in
                // firstColor and 0.99 colors 31.
                var visibleSegments = (int)(segments * Mathf.Clamp01(progress) );
                for ( int i = 0; i < segments; i++ )
                {
                    int ind = i * 2;

                    var color = i < visibleSegments ? firstColor : secondColor;
                    colors[ind] = color;
                    colors[ind+1] = color;
                }
                mesh.colors = colors;
            }
        }
    }

    //--------------------------------------------------------------------------------
    [ContextMenu("Generate")]
    void Generate()
    {
        // Editor preview: builds a white mesh and assigns it to the filter, leaving the cached
        // mesh and colors untouched.
        var mesh = GenerateMesh( radius, width, segments, Color.white );
        GetComponent<MeshFilter>().mesh = mesh;
    }

    //--------------------------------------------------------------------------------
    Mesh GenerateMesh( float radius, float width, int segments, Color color )
    {
        var mesh_ = new Mesh();

        int vertexCount = segments * 2;

        var vertices = new Vector3[vertexCount];
        var uv = new Vector2[vertexCount];
        var colors = new Color[vertexCount];

        for ( int i=0; i < segments; i++ )
        {
            // Each segment adds an outer vertex at radius and an inner one at radius minus width.
            // Both are rotated around Y by 360/segments degrees per step, which is 11.25 degrees
            // for 32 segments.
            float angle = (360f / segments) * i;

            var segmentRotation = Quaternion.Euler( Vector3.up * angle );

            int ind = i * 2;

            vertices[ind] = segmentRotation * (Vector3.forward * radius);
            vertices[ind+1] = segmentRotation * (Vector3.forward * (radius - width));

            colors[ind] = color;
            colors[ind+1] = color;

            // UVs map X and Z linearly onto 0..1 across the outer diameter, so the outer edge
            // touches the texture borders.
            uv[ind] = new Vector2( 0.5f + vertices[ind].x / (2f * radius),
                                   0.5f + vertices[ind].z / (2f * radius) );

            uv[ind+1] = new Vector2( 0.5f + vertices[ind+1].x / (2f * radius),
                                   0.5f + vertices[ind+1].z / (2f * radius) );

        }

        int triangleCount = segments * 2;
        var triangles = new int[triangleCount * 3];
        for ( int i = 0; i < segments; i++ )
        {
            int ind = i * 2;
            int triInd = i * 6;

            // Each segment is a quad of two triangles joining its vertex pair to the next pair.
            // The modulo wraps the last pair back to pair 0, closing the ring: with 32 segments,
            // index 62 links to 0 and 1.
            triangles[triInd] = ind % vertexCount;
            triangles[triInd+1] = (ind+2) % vertexCount;
            triangles[triInd+2] = (ind+1) % vertexCount;

            triangles[triInd+3] = (ind+1) % vertexCount;
            triangles[triInd+4] = (ind+2) % vertexCount;
            triangles[triInd+5] = (ind+3) % vertexCount;
        }

        mesh_.vertices = vertices;
        mesh_.uv = uv;
        mesh_.colors = colors;
        mesh_.triangles = triangles;
        mesh_.RecalculateNormals();
        mesh_.RecalculateBounds();

        return mesh_;
    }
}
