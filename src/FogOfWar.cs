/*
 * Builds a grid of fog cells around fogMapRootPoint and colours a mesh's vertices from it. Each
 * registered dispeller takes a slot id out of 48, UpdateFogMap writes that slot in every cell of
 * the dispeller's square area, and each cell keeps the highest slot value as its visibility.
 * LateUpdate moves the mesh after the camera in deltaStep jumps, and when it moved or a dispeller
 * near the viewport changed, UpdateFog turns cell visibility into vertex alpha. CheckVisibility
 * answers point queries from dispeller distances alone, without the grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class FogOfWar : AObject
{
	/// <summary>
	/// Rectangle of grid cells: x and y are the first column and row, width and height the cell
	/// counts.
	/// </summary>
	private struct Area
	{
		public int x;
		public int y;

		public int width;
		public int height;


		public Area(int x, int y, int width, int height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Bounding box of both: a=(2,3,4,4) and b=(5,1,3,3) give x=2, y=1, right edge max(6,8) so
		/// width 6, top max(7,4) so height 6.
		/// </summary>
		public static Area operator+(Area a, Area b)
		{
			int x = Mathf.Min(a.x, b.x);
			int y = Mathf.Min(a.y, b.y);

			int width = 0;
			int height = 0;

			if(a.x + a.width > b.x + b.width){
				width = a.x + a.width - x;
			} else {
				width = b.x + b.width - x;
			}

			if(a.y + a.height > b.y + b.height){
				height = a.y + a.height - y;
			} else {
				height = b.y + b.height - y;
			}

			return new Area(x, y, width, height);
		}

	}

	/// <summary>
	/// One grid cell: elements holds one value per dispeller id, and visibility is their maximum.
	/// </summary>
	private class FogMapLayer
	{

		private float[] elements;
		private int counter;


		public Vector3 position{get; private set;}
		public float visibility{get; private set;}

		


		public FogMapLayer(Vector3 position, int size)
		{
			this.position = position;
			this.visibility = 0f;
			elements = new float[size];

		}


		public void UpdateFog(int id, float value = 0f)
		{
			if(elements[id] != value){
				elements[id] = value;

				// A rise can take the new value directly; a drop may have lowered the old maximum,
				// so the whole array is rescanned.
				if(value > visibility){
					visibility = value;
				} else {
					visibility = Mathf.Max( elements );
				}
			}
		}

	}





	public void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube(position, new Vector3(viewportRange, 0f, viewportRange) * 2f);

		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(position, new Vector3(fogMapSize.x, 0f, fogMapSize.y) );
	}







	private const int MAX_DISPELLERS_COUNT = 48;


	private static FogOfWar fowReference;
	/// <summary>
	/// Cached scene lookup; FindObjectOfType runs only while the cache is null.
	/// </summary>
	public static FogOfWar Find()
	{
		if(fowReference == null){
			fowReference = (FogOfWar)FindObjectOfType(typeof(FogOfWar));
		}
		return fowReference;
	}



	public MeshFilter meshFilter;
	public MeshRenderer borderRenderer;
	public Transform fogMapRootPoint;

	public Color fogColor = Color.black;

	public float fadeRange = 1f;
	public float viewportRange = 10f;
	public float deltaStep = 1f;
	public Vector2 fogMapSize = Vector2.one * 200f;

	public float fogMapDefinition = 1f;




	private DynamicCamera dynamicCamera;

	private Mesh mesh;
	private Vector3[] vertices;
	private Color[] colors;

	private int maxFogMapWidht;
	private int maxFogMapHeight;

	private FogMapLayer[,] fogMap;


	private bool updateFog = false;




	private List<FogDispeller> dispellers = new List<FogDispeller>();




	private Dictionary<FogDispeller, int> dispellersIdsMap = new Dictionary<FogDispeller, int>();
	private Dictionary<FogDispeller, Area> dispellersAreaMap = new Dictionary<FogDispeller, Area>();

	/// <summary>
	/// Slot table indexed by dispeller id; a null entry is a free id.
	/// </summary>
	private FogDispeller[] dispellersMap;
	private Vector3 offsetPoint;




	void Awake()
	{
		dispellersMap = new FogDispeller[MAX_DISPELLERS_COUNT];

		// Cells start at minus half the map size, so the grid is centred on fogMapRootPoint's
		// origin: size 200 and definition 1 give 200 by 200 cells, cell (0,0) at (-100,0,-100).
		offsetPoint = new Vector3(-fogMapSize.x/2, 0f, -fogMapSize.y/2);

		maxFogMapWidht = Mathf.RoundToInt(fogMapSize.x / fogMapDefinition);
		maxFogMapHeight = Mathf.RoundToInt(fogMapSize.y / fogMapDefinition);

		fogMap = new FogMapLayer[maxFogMapWidht, maxFogMapHeight];


		for(int x = 0; x < maxFogMapWidht; x++){
			for(int y = 0; y < maxFogMapHeight; y++){
				Vector3 position = offsetPoint + new Vector3(x * fogMapDefinition, 0f, y * fogMapDefinition);
				fogMap[x,y] = new FogMapLayer(position, MAX_DISPELLERS_COUNT);
			}
		}



	}
	


	void Start()
	{
		dynamicCamera = DynamicCamera.Find();

		mesh = meshFilter.mesh;

		vertices = mesh.vertices;
		colors = mesh.colors;

		borderRenderer.material.color = fogColor;

		UpdateFog();
	}

	void LateUpdate()
	{
		Vector3 cameraPosition = fogMapRootPoint.InverseTransformPoint(dynamicCamera.position) - localPosition;

		float deltaX = Mathf.Abs(cameraPosition.x);
		float deltaZ = Mathf.Abs(cameraPosition.z);

		if(deltaX >= deltaStep){
			// Moves by whole steps: deltaStep 1 and an offset of 2.6 rounds to 3, so the object
			// jumps 3 units toward the camera.
			int x = Mathf.RoundToInt(deltaX / deltaStep);
			localPosition += Vector3.right * Mathf.Sign(cameraPosition.x) * deltaStep * x;
			updateFog = true;
		}

		if(deltaZ >= deltaStep){
			int z = Mathf.RoundToInt(deltaZ / deltaStep);
			localPosition += Vector3.forward * Mathf.Sign(cameraPosition.z) * deltaStep * z;
			updateFog = true;
		}

		if(updateFog){
			updateFog = false;
			UpdateFog();
		}
	}






	private int GetNewDispellerId(FogDispeller dispeller)
	{
		for(int a = 0; a < dispellersMap.Length; a++){

			if(dispellersMap[a] == null){
				dispellersMap[a] = dispeller;
				return a;
			}

		}

		// All slots taken; AddDispeller then registers nothing.
		return -1;
	}





	public void AddDispeller(FogDispeller dispeller)
	{
		if(dispellersIdsMap.ContainsKey(dispeller) == false){

			// The id must be in dispellersIdsMap before UpdateFogMap runs, since it ignores
			// unregistered dispellers.
			int dispellerId = GetNewDispellerId(dispeller);
			if(dispellerId >= 0){
				dispellersIdsMap.Add(dispeller, dispellerId);
				dispellers.Add(dispeller);


				float range = dispeller.GetRange();
				Vector3 position = fogMapRootPoint.InverseTransformPoint( dispeller.GetPosition() );

				UpdateFogMap(dispeller, true);

				if(Utils.IsQuadRangeLow(localPosition, position, viewportRange + range)){
					updateFog = true;
				}

			}

		}
	}

	public void RemoveDispeller(FogDispeller dispeller)
	{
		if(dispellersIdsMap.ContainsKey(dispeller)){
			
			float range = dispeller.GetRange();
			Vector3 position = fogMapRootPoint.InverseTransformPoint( dispeller.GetPosition() );

			// Must run before the id is removed below, as it clears the dispeller's cells by that
			// id.
			UpdateFogMap(dispeller, false);

			dispellersMap[dispellersIdsMap[dispeller]] = null;
			dispellersIdsMap.Remove(dispeller);
			dispellers.Remove(dispeller);

			if(Utils.IsQuadRangeLow(localPosition, position, viewportRange + range)){
				updateFog = true;
			}

		}
	}

	/// <summary>
	/// Unregistered dispellers change no cells here, though the recolour flag can still be set.
	/// </summary>
	public void DispellerLocationUpdate(FogDispeller dispeller)
	{
		Vector3 position = fogMapRootPoint.InverseTransformPoint( dispeller.GetPosition() );
		float range = dispeller.GetRange();


		UpdateFogMap(dispeller, true);

		if(Utils.IsQuadRangeLow(localPosition, position, viewportRange + range)){
			updateFog = true;
		}
	}


	public bool CheckVisibility(Vector3 point, float range = 0f)
	{
		// Returns true at the first dispeller whose range plus range reaches the point.
		for(int a = 0; a < dispellers.Count; a++){

			FogDispeller dispeller = dispellers[a];

			if(Utils.IsDistanceLow(point, dispeller.GetPosition(), dispeller.GetRange() + range)){
				return true;
			}

		}

		return false;
	}




	private void UpdateFog()
	{
		for(int a = 0; a < vertices.Length; a++){

			Color color = fogColor;
			// Vertex positions are local to the mesh, so they go to world space before the grid
			// lookup.
			color.a = GetAlphaValue( goTransform.TransformPoint(vertices[a]), color.a );


			colors[a] = color;
		}

		mesh.colors = colors;
	}


	private float GetAlphaValue(Vector3 point, float defaultAlpha)
	{
		Vector3 position = fogMapRootPoint.InverseTransformPoint(point) - offsetPoint;

		int x = Mathf.RoundToInt(position.x / fogMapDefinition);
		int z = Mathf.RoundToInt(position.z / fogMapDefinition);


		// Points off the grid keep the full default alpha.
		if(x < 0 || x >= maxFogMapWidht || z < 0 || z >= maxFogMapHeight){
			return defaultAlpha;
		}


		// Lerp clamps visibility to 0..1: alpha 1 with visibility 0.25 gives 0.75, and any
		// visibility of 1 or more makes the vertex clear.
		return Mathf.Lerp( defaultAlpha, 0f, fogMap[x,z].visibility );
	}




	private Area GetFogMapArea(Vector3 point, float radius)
	{
		Vector3 position = point - offsetPoint;
		// Square of 2*halfSide+1 cells around the point: radius 10, definition 1 and a point at
		// the root origin on a 200-cell grid give x=y=90, width 21.
		int halfSide = Mathf.RoundToInt(radius / fogMapDefinition);

		int x = Mathf.RoundToInt(position.x / fogMapDefinition) - halfSide;
		int y = Mathf.RoundToInt(position.z / fogMapDefinition) - halfSide;

		int width = 2*halfSide + 1;
		int height = width;


		//left out of range
		if(x < 0){
			// Clipped at the low edge: x=-5 with width 21 becomes x=0, width 16.
			width += x;
			x = 0;
		} 
		//right out of range
		else if(x + width >= maxFogMapWidht){
			width -= (x + width) - maxFogMapWidht;
		}

		//down out of range
		if(y < 0){
			height += y;
			y = 0;
		} 
		//top out of range
		else if(y + height >= maxFogMapHeight){
			height -= (y + height) - maxFogMapHeight;
		}

		return new Area(x, y, width, height);
	}



	private void UpdateFogMap(FogDispeller dispeller, bool visibility)
	{
		if(dispellersIdsMap.ContainsKey(dispeller)){

			int id = dispellersIdsMap[dispeller];
			Vector3 position = fogMapRootPoint.InverseTransformPoint( dispeller.GetPosition() );
			float range = dispeller.GetRange();

			Area area = GetFogMapArea(position, range);


			if(dispellersAreaMap.ContainsKey(dispeller)){
				
				Area oldArea = dispellersAreaMap[dispeller];

				if(visibility){
					dispellersAreaMap[dispeller] = area;
				} else {
					dispellersAreaMap.Remove(dispeller);
				}

				// The old area is merged in so cells the dispeller has left are rewritten too, not
				// left holding its old value.
				area += oldArea;

			} else {
				dispellersAreaMap.Add(dispeller, area);
			}


			for(int x = 0; x < area.width; x++){
				for(int y = 0; y < area.height; y++){

					FogMapLayer layer = fogMap[area.x + x, area.y + y];

					if(visibility){
						float distance = Vector3.Distance(layer.position, position);
						// The value is 1 at range - fadeRange and drops by 1 per unit: range 10,
						// fadeRange 1, distance 9.5 gives 0.5; closer cells exceed 1, farther ones
						// go negative.
						layer.UpdateFog( id, 1 - (distance - (range - fadeRange)) );
					} else {
						// Removal zeroes this id across the union of the old and current areas.
						layer.UpdateFog(id, 0f);
					}

				}
			}


		}
	}



}
