/*
 * Draws several laser beams as one shared mesh, one quad per ray, and drives a looping sound and a
 * particle effect from them. Init must run before Cast, Hide, Stop or Update, because it creates
 * or reuses the mesh, the vertex array and the LaserRay objects that every other call indexes by
 * ray id. Cast and Hide write a ray's four vertices into the shared array and then push the whole
 * array to the mesh. The volume follows the number of active rays, and Update emits sparks at the
 * end point of each active ray while the laser is visible.
 */
using System;
using System.Linq;
using UnityEngine;

public class ConstructionLaser : AObject {
    private const float MIN_PITCH = 0.8f;
    private const float MAX_PITCH = 1.2f;
    /// <summary>
    /// Volume grows linearly with the number of active rays: one ray gives 0.25, and four give 1.0.
    /// </summary>
    private const float VOLUME_PER_RAY = 0.25f;
	
	public MeshFilter meshFilter;
	public MeshRenderer meshRendere;
	public LocalParticleSystem effect;
	/// <summary>
	/// Particles emitted per second for each active ray; 20 means one spark every 0.05 s, and at
	/// zero the interval is infinite so nothing is emitted.
	/// </summary>
	public float particlesRate = 20f;
	public float width = 0.1f;
	
	/// <summary>
	/// Assigned to the mesh in GenerateMesh and drawn as a gizmo offset by the object's position.
	/// </summary>
	public Bounds bounds;

    public AudioSource audioSource;

	private Mesh mesh;
	private Vector3[] vertices;
	private LaserRay[] rays;

	private float timer;
	private bool visible;

	
	/// <summary>
	/// Acts only on a change. Hiding disables the renderer and the audio source, and Update stops
	/// emitting while hidden.
	/// </summary>
	public void SetVisible(bool value) {
		if (value != visible) {
		    visible = value;
		    meshRendere.enabled = value;
		    audioSource.enabled = value;
		}
	}
	
	public void Init(int raysCount) {
		timer = 0f;
		effect.Clear();
		
		// With the same ray count, the existing mesh and rays are reused and every ray is
		// collapsed, so no beam from the previous use remains; any other count rebuilds
		// everything.
		if (rays != null && rays.Length == raysCount) {
			
			for(int i = 0; i < rays.Length; i++) {
				rays[i].Hide(vertices);
			}
			
		    mesh.vertices = vertices;
		    
		} else {
			GenerateMesh(raysCount);
		}

		// Each Init picks a new random pitch between 0.8 and 1.2, and the sound starts silent
		// until a ray is cast.
		audioSource.pitch = UnityEngine.Random.Range(MIN_PITCH, MAX_PITCH);
		audioSource.volume = 0f;
	}
	
	private void GenerateMesh(int raysCount) {
		
		mesh = new Mesh();
		
		// Ray i owns vertices 4i to 4i+3 and triangle entries 6i to 6i+5; LaserRay relies on this
		// layout through its indexes array.
		vertices = new Vector3[4 * raysCount];
		int[] triangles = new int[6 * raysCount];
        for(int i = 0; i < raysCount; i++) {
			int triangleIndex = i * 6;
			int vertexIndex = i * 4;
			// Vertices 0 and 1 sit at the ray's start and 2 and 3 at its end, so the triangles
			// (0,2,1) and (2,3,1) cover the quad.
			triangles[triangleIndex] = vertexIndex;  
			triangles[triangleIndex + 1] = vertexIndex + 2;  
			triangles[triangleIndex + 2] = vertexIndex + 1;
			
			triangles[triangleIndex + 3] = vertexIndex + 2; 
			triangles[triangleIndex + 4] = vertexIndex + 3; 
			triangles[triangleIndex + 5] = vertexIndex + 1;
        }
		
		Vector2[] uvs = new Vector2[4 * raysCount];
		for(int i = 0; i < raysCount; i++) {
			int ind = i * 4;
            // U runs along the beam, 0 at the start and 1 at the end, and V runs across it.
            uvs[ind] = new Vector2(0, 0);
            uvs[ind + 1] = new Vector2(0, 1);
            uvs[ind + 2] = new Vector2(1, 0);
            uvs[ind + 3] = new Vector2(1, 1);
        }
		
        // The camera's facing is sampled once, here. Both the stored normals and the plane in
        // which every ray spreads its width use this direction, so a camera that turns later is
        // not followed.
        Vector3 normal = -Camera.main.transform.forward;
		Vector3[] normals = new Vector3[vertices.Length];
		for(int i = 0; i < normals.Length; i++) {
			normals[i] = normal;
		}

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        mesh.colors = new Color[vertices.Length];

        mesh.bounds = bounds;
	    mesh.normals = normals;

        meshFilter.mesh = mesh;
		
		
		rays = new LaserRay[raysCount];
	    for(int i = 0; i < raysCount; i++) {
			int[] indexes = new int[4];
            int vertexIndex = i * 4;
			indexes[0] = vertexIndex;
			indexes[1] = vertexIndex + 1;
			indexes[2] = vertexIndex + 2;
			indexes[3] = vertexIndex + 3;

			rays[i] = new LaserRay(indexes, goTransform, normal, width);
		}
		
	}
	
	/// <summary>
	/// Volume is recounted over all rays on each call rather than tracked incrementally.
	/// </summary>
	public void Cast(int rayId, Vector3 pointA, Vector3 pointB) {
		rays[rayId].Cast(pointA, pointB, vertices);
		mesh.vertices = vertices;
		
		int count = 0;
		for (int i = 0; i < rays.Length; i++) {
		    if (rays[i].active) count++;
		}
        audioSource.volume = VOLUME_PER_RAY * count;
	}
	
	public void Hide(int rayId) {
		rays[rayId].Hide(vertices);
		mesh.vertices = vertices;

        int count = 0;
        for (int i = 0; i < rays.Length; i++) {
            if (rays[i].active) count++;
        }
        audioSource.volume = VOLUME_PER_RAY * count;
    }
	
	/// <summary>
	/// Collapses every ray and silences the sound but keeps particles already emitted; Clear also
	/// removes those.
	/// </summary>
	public void Stop() {
		for(int i = 0; i < rays.Length; i++)
			rays[i].Hide(vertices);
		
        mesh.vertices = vertices;
        audioSource.volume = 0f;
	}
	
	public void Clear() {
		Stop();		
		effect.Clear();
	}
	
	void Update() {
		if (visible) {
		    var deltaTime = Time.deltaTime;
		    if (deltaTime > 0f) {
                // The timer resets to zero instead of subtracting the interval, so the leftover of
                // a long frame is dropped and at most one particle per active ray is emitted per
                // frame.
                if ((timer += deltaTime) >= 1f/particlesRate) {
			        for(int i = 0; i < rays.Length; i++) {
				        if (rays[i].active)
				            effect.Emit(rays[i].endPoint, 1);
			        }
			        timer = 0f;
		        }
		    }
		}	
	}

    private void OnDrawGizmosSelected() {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(position + bounds.center, bounds.size);
    }

    /// <summary>
    /// Writes the four vertices of one quad in the shared array, converting world-space endpoints
    /// into the laser's local space.
    /// </summary>
    private class LaserRay {
        
	    private Vector3 normal;
	    private int[] indexes;

	    private Transform transform;
	    
	    private float width;
	

	    public LaserRay(int[] indexes, Transform transform, Vector3 normal, float width) {
		    this.indexes = indexes;
		    this.transform = transform;
		    this.normal = normal;
		    this.width = width;
	    }


	    public bool active { get; private set; }

	    public Vector3 startPoint { get; private set; }

	    public Vector3 endPoint { get; private set; }


	    public void Cast(Vector3 pointA, Vector3 pointB, Vector3[] vertices) {
		    active = true;
		
		    startPoint = pointA;
		    endPoint = pointB;
		
		    // If both endpoints coincide the direction is zero, and all four vertices land on the
		    // same point.
		    Vector3 direction = (pointB - pointA).normalized;
		
		    Matrix4x4 matrix = transform.worldToLocalMatrix;
		
		    // Vertices 0 and 2 go to one side of the beam and 1 and 3 to the other, matching the
		    // triangle order set in GenerateMesh.
		    vertices[indexes[0]] = matrix.MultiplyPoint(CalculateVertex(pointA, direction, -width/2, normal));
		    vertices[indexes[1]] = matrix.MultiplyPoint(CalculateVertex(pointA, direction, width/2, normal));
		    vertices[indexes[2]] = matrix.MultiplyPoint(CalculateVertex(pointB, direction, -width/2, normal));
		    vertices[indexes[3]] = matrix.MultiplyPoint(CalculateVertex(pointB, direction, width/2, normal));
	    }
	    /// <summary>
	    /// A hidden ray's quad has all four vertices at the local origin and draws nothing.
	    /// </summary>
	    public void Hide(Vector3[] vertices) {
		    active = false;
		
		    vertices[indexes[0]] = Vector3.zero;
		    vertices[indexes[1]] = Vector3.zero;
		    vertices[indexes[2]] = Vector3.zero;
		    vertices[indexes[3]] = Vector3.zero;
	    }

	
	
	    /// <summary>
	    /// Offsets the point by height/2 along the axis perpendicular to both the normal and the
	    /// beam. Cast passes ±width/2, so each edge sits width/4 from the centre; with width 0.1
	    /// the quad is 0.05 wide.
	    /// </summary>
	    private Vector3 CalculateVertex(Vector3 location, Vector3 direction, float height, Vector3 normal) {
		    return location + (Vector3.Cross(normal, direction).normalized * height/2);
	    }
    }
}
