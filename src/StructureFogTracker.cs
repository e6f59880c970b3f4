/*
 * Shows a structure once it has been seen and keeps it shown. Allies become visible at once, while
 * others poll the fog of war until they are visible; after that, polling and further updates stop
 * until Init runs again.
 */
using UnityEngine;

public class StructureFogTracker : AObject {
	private const int DELAY = 5;

    public Structure structure;

	private FogOfWar fogOfWar;

	private bool marked;
	
	private bool visible;

    public void Init(bool ally) {
		marked = false;
		if (ally) {
			OnVisiblityUpdated(true);
		} else {
			if (this.fogOfWar == null) this.fogOfWar = FogOfWar.Find();
			OnVisiblityUpdated(this.fogOfWar.CheckVisibility(position));
		}
	}
	
	void FixedUpdate() {
		if (marked) return;
    
	    if (GetTick(DELAY)) {
			var visibility = fogOfWar.CheckVisibility(position);
			if (visible != visibility) OnVisiblityUpdated (visibility);
		}
	}
	
	public void OnVisiblityUpdated(bool value) {
		if (marked) return;
		
		marked = value;
		
		visible = value;
		
		structure.SetVisible(visible);
	}
}
