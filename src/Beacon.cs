/*
 * Tints a control point's beacon model, light and minimap icon with the owning faction's color
 * scheme, but only while fog of war leaves the beacon visible; an owner change seen while hidden
 * is stored and applied once visibility returns.
 */
using UnityEngine;

public class Beacon : AObject
{
	private const int DELAY = 5; // FixedUpdate tick

	public ControlPoint controlPoint;
	public Renderer modelRenderer;
	public Material[] modelColorSchemes;
	public Renderer lightRenderer;
	public Material[] lightColorSchemes;
	public Renderer miniMapRenderer;
	public Material[] miniMapColorSchemes;
	
	private int colorSchemeId;
	private bool isColorSchemeUpdated;
	private bool visible;
	
	private FogOfWar fogOfWar;

	void Awake()
	{
		fogOfWar = FogOfWar.Find();
		OnVisiblityUpdated(fogOfWar.CheckVisibility(position, 0f));

		controlPoint.onFactionSet += OnControlPointFactionSet;
	}

	private void OnControlPointFactionSet(ControlPoint controlPoint, Faction faction)
	{
		colorSchemeId = faction.colorSchemeId;
		if(visible) {
			SetColorScheme(colorSchemeId);
		}else{
			// Hidden beacons keep their old materials so a change of owner is not shown through
			// fog; the flag lets OnVisiblityUpdated apply it later.
			isColorSchemeUpdated = true;
		}
	}

	void FixedUpdate()
	{
		if(GetTick(DELAY)) {
			bool visible = fogOfWar.CheckVisibility(position, 0f);
			if(this.visible != visible) {
				OnVisiblityUpdated(visible);
			}
		}
	}

	private void OnVisiblityUpdated(bool value)
	{
		visible = value;
		if(value && isColorSchemeUpdated) {
			SetColorScheme(colorSchemeId);
		}
	}

	/// <summary>
	/// The same id indexes all three material arrays, so each must hold an entry for every faction
	/// scheme id.
	/// </summary>
	private void SetColorScheme(int id)
	{
		if(modelRenderer != null) {
			modelRenderer.material = modelColorSchemes[id];
		}

		if(lightRenderer != null) {
			lightRenderer.material = lightColorSchemes[id];
		}

		if(miniMapRenderer != null) {
			miniMapRenderer.material = miniMapColorSchemes[id];
		}
	}
}
