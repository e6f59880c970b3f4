/*
 * A build slot that holds at most one structure, places it at the slot's position facing along
 * direction, and switches a construction animation on and off through its mode. It polls the fog
 * of war on throttled ticks. While it is hidden, it defers any colour-scheme change, keeping the
 * chosen id and a flag so the material is applied when it becomes visible.
 */
using UnityEngine;

public class Platform : InteractiveElement {
	private const int DELAY = 5;

	public Renderer lightRenderer;
	public Transform lightTransform;
	
	public Material[] colorSchemes;

	public UICursor selection;

	public Faction faction;
	public Structure structure;
    //Direction from the stracture`s pivot to the forward direction
    public Vector3 direction;

	public ConstructionAnimation constructionAnimation;

	private int colorSchemeId;
	private bool isColorSchemeUpdated;
	public Mode mode;
	private bool visible;
	private FogOfWar fogOfWar;

	public enum Mode {
		Default,
		Construction,
	}
	
	void Awake() {
		fogOfWar = FogOfWar.Find();
		// Visibility is set here without comparing, so visible matches the fog before the first
		// FixedUpdate.
		OnVisiblityUpdated(fogOfWar.CheckVisibility(position));
		
		RegisterElement();
		
		SetSelect(false);
	}
	
	public void SetStructure(Structure value) {
		structure = value;
		
		if (structure != null) {
			structure.SetPlatform(this);
			structure.position = position;
            // The structure faces the platform's direction vector, keeping world up as up.
            structure.rotation = Quaternion.LookRotation(direction, Vector3.up);
		} else {
			// Removing the structure also returns to Default mode, which stops the animation.
			SetMode(Mode.Default);
        }
	}
	
	public void SetMode(Mode value) {
		if (mode != value) {
			mode = value;
			if (mode == Mode.Default) {
				constructionAnimation.Stop();
			} else if (structure != null) {
				constructionAnimation.Play(structure.constructionVertices);
			}
		}
	}

	public void SetFaction(Faction value) {
		faction = value;
		// Platforms of non-player factions are marked disabled.
		this.disable = !faction.player;
	    SetColorScheme(faction.colorSchemeId, forced: false);
	}

	public void SetColorScheme(int value, bool forced = false) {
		colorSchemeId = value;
		if (forced || visible) {
		    lightRenderer.material = colorSchemes[colorSchemeId];
		} else {
			isColorSchemeUpdated = true;
		}
    }
	
	void FixedUpdate() {
		if (GetTick(DELAY)) {
			var visibility = fogOfWar.CheckVisibility(position);
			if (visible != visibility) OnVisiblityUpdated (visibility);
		}
	}
	
	private void OnVisiblityUpdated(bool value) {
		visible 							= value;
		
		constructionAnimation.SetVisible(value);
		
		if (value && isColorSchemeUpdated) {
			lightRenderer.material = colorSchemes[colorSchemeId];
		}
	}
	
	public override void SetSelect(bool value) {
		selection.show = value;
	}

    private void OnDrawGizmosSelected() {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(pivot, bound);

        Gizmos.color = Color.blue;
        Gizmos.DrawLine(position, position + direction);
    }
}
