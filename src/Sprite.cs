/*
 * Builds one textured quad whose UVs pick a single cell from a sprite sheet laid out as cols by
 * rows frames. The mesh is created lazily on enable or on the first SetFrame, SetSize or SetColor
 * call; after that each setter rewrites only its own mesh channel (UVs, vertices or vertex colors)
 * instead of rebuilding the mesh.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class Sprite : AObject
{
	[Serializable]
	public class FrameMap
	{
		public int cols;
		public int rows;
	}

	private Renderer spriteRendererReference;

	private Renderer spriteRenderer {
		get {
			// Cached so repeated property use does not call GetComponent each time.
			if(spriteRendererReference == null) {
				spriteRendererReference = GetComponent<Renderer>();
			}
			return spriteRendererReference;
		}
	}

	public float size;
	public FrameMap frames = new FrameMap() {
		cols = 2,
		rows = 2
	};
	public int frame;
	public Color color = Color.white;

	private Mesh mesh;
	private Color[] colors;
	private Vector2[] uvs;

	public Material material {
		get {
			return spriteRenderer.material;
		}
		set {
			spriteRenderer.sharedMaterial = value;
		}
	}

	public virtual bool visible {
		get {
			return spriteRenderer.enabled;
		}
		set {
			spriteRenderer.enabled = value;
		}
	}

	void OnEnable()
	{
		// Skipped once a mesh exists, so re-enabling the sprite keeps its current frame, size and
		// color.
		if(mesh == null) {
			mesh = GenerateMesh(Vector3.zero, size, frame, frames.cols, frames.rows, color);
			GetComponent<MeshFilter>().mesh = mesh;
		}
	}

	public Sprite Instantiate(Transform parent)
	{
		Sprite instance = Instantiate(this);
		instance.name = name;
		instance.parent = parent;
		return instance;
	}

	public static Sprite Create(Transform parent, float size = 1f)
	{
		GameObject gameObject = new GameObject("Sprite");
		Sprite sprite = gameObject.AddComponent<Sprite>();
		sprite.parent = parent;
		sprite.size = size;
		return sprite;
	}

	public void SetFrame(int value)
	{
		if(mesh == null) {
			frame = value;
			mesh = GenerateMesh(Vector3.zero, size, frame, frames.cols, frames.rows, color);
			GetComponent<MeshFilter>().mesh = mesh;
		}else
		if(frame != value) {
			frame = value;
			mesh.uv = GetUVs(frame, frames.cols, frames.rows);
		}
	}

	public void SetSize(float value)
	{
		size = value;
		if(mesh == null) {
			mesh = GenerateMesh(Vector3.zero, size, frame, frames.cols, frames.rows, color);
			GetComponent<MeshFilter>().mesh = mesh;
		}else{
			mesh.vertices = GetVertices(Vector3.zero, size);
		}
	}

	public void ResetColor()
	{
		SetColor(Color.white);
	}

	public void SetColor(Color value)
	{
		color = value;
		if(mesh == null) {
			mesh = GenerateMesh(Vector3.zero, size, frame, frames.cols, frames.rows, color);
			GetComponent<MeshFilter>().mesh = mesh;
		}else{
			mesh.colors = GetColors(color);
		}
	}

	[ContextMenu("Generate")]
	private void Generate()
	{
		// Dropping the mesh makes SetSize rebuild it from the current fields; SetFrame then finds
		// the frame unchanged and does nothing more.
		mesh = null;
		SetSize(size);
		SetFrame(frame);
	}

	private Mesh GenerateMesh(Vector3 point, float size, int frame, int cols, int rows, Color color)
	{
		Mesh result = new Mesh();
		result.vertices = GetVertices(point, size);
		result.uv = GetUVs(frame, cols, rows);
		result.triangles = GetTriangles();
		result.colors = GetColors(color);
		result.RecalculateNormals();

		return result;
	}

	private Vector2[] GetUVs(int offset, int cols, int rows)
	{
		// Frames count along a row, then up: with cols 2 and rows 2, frame 3 gives column 1 and
		// row 1, so u and v both span 0.5 to 1.
		float colsOffset = 1f / cols;
		float rowsOffset = 1f / rows;

		// Corners follow the vertex order of GetVertices: bottom-left, top-left, top-right,
		// bottom-right.
		return new Vector2[] {
			new Vector2(offset % cols * colsOffset, offset / cols * rowsOffset),
			new Vector2(offset % cols * colsOffset, offset / cols * rowsOffset + rowsOffset),
			new Vector2(offset % cols * colsOffset + colsOffset, offset / cols * rowsOffset + rowsOffset),
			new Vector2(offset % cols * colsOffset + colsOffset, offset / cols * rowsOffset)
		};
	}

	private Vector3[] GetVertices(Vector3 point, float size)
	{
		return new Vector3[] {
			point + (Vector3.left + Vector3.down) * size / 2f,
			point + (Vector3.left + Vector3.up) * size / 2f,
			point + (Vector3.right + Vector3.up) * size / 2f,
			point + (Vector3.right + Vector3.down) * size / 2f
		};
	}

	private Color[] GetColors(Color color, int count = 4)
	{
		// One array is kept and refilled on every call; count only sizes the first allocation.
		if(colors == null) {
			colors = new Color[count];
		}

		for(int i = 0; i < count; i++) {
			colors[i] = color;
		}

		return colors;
	}

	private int[] GetTriangles(int offset = 0)
	{
		// Two triangles over the quad's corners, 0-2-1 and 2-0-3, using the vertex order from
		// GetVertices.
		return new int[] {
			offset, offset + 2, offset + 1,
			offset + 2, offset, offset + 3
		};
	}
}
