using UnityEngine;

/// <summary>
/// Fog of war for a moving target: an ally target clears the fog around it as it goes, an enemy
/// target is shown only while it stands in the cleared fog.
/// </summary>
public class TargetFogController : DefaultFogDispeller {
	private const int DELAY = 5;
	// An ally tells the fog its new place once it has moved this far.
	private const float DELTA = 0.5f;

	public Target target;

	private bool ally;
	private bool visible;
	private Vector3 previousPosition;

	public void Init(bool ally) {
		this.ally = ally;
		if (ally) {
			previousPosition = position;
			fogOfWar.AddDispeller(this);
			SetVisible(true);
		} else {
			SetVisible(fogOfWar.CheckVisibility(position));
		}
	}

	void FixedUpdate() {
		if (GetTick(DELAY)) {
			if (ally) {
				if (Utils.IsRangeHigh(previousPosition, position, DELTA)) {
					previousPosition = position;
					fogOfWar.DispellerLocationUpdate(this);
				}
			} else {
				bool visibility = fogOfWar.CheckVisibility(position);
				if (visible != visibility) {
					SetVisible(visibility);
				}
			}
		}
	}

	void OnDestroy() {
		// The fog may be gone already when the whole scene is unloaded.
		if (ally && fogOfWar != null) {
			fogOfWar.RemoveDispeller(this);
		}
	}

	private void SetVisible(bool value) {
		visible = value;
		target.SetVisible(value);
	}
}
