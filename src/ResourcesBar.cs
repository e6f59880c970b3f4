/*
 * Displays a resources amount and a supply count. Resources can count toward a new target over
 * several frames, while supply updates at once: SetResources records the target and Update eases
 * the shown value toward it.
 */
using UnityEngine;


public class ResourcesBar : UIController {

	public UIText resourcesLabel;
	public UIText supplyLabel;
	public Color defaultSupplyColor = Color.white;
	public Color warningSupplyColor = Color.red;
	public string supplyFormat = "{0}/{1}";
	public float animationSmooth = 1;
	public string resourcesFormat = "${0}";

	private int finalResourcesValue;
	private int currentResourcesValue;
	private float resourcesAnimationVelocity;

	public void SetResources(int value, bool animate = true) {
		if (animate) {
			finalResourcesValue = value;
		}else {
			// Without animation the current and final values match, so Update has nothing left to
			// ease.
			finalResourcesValue = currentResourcesValue = value;
			resourcesLabel.text = string.Format(resourcesFormat, value);
		}
	}

	public void SetSupply(int supply, int supplyLimit) {
		supplyLabel.text = string.Format(supplyFormat, supply, supplyLimit);
		// The warning color applies once supply reaches the limit, so 9/10 stays the default color
		// and 10/10 turns red.
		supplyLabel.color = supply < supplyLimit ? defaultSupplyColor : warningSupplyColor;
	}

	void Update() {
		if (currentResourcesValue != finalResourcesValue) {
			currentResourcesValue = Mathf.RoundToInt(Mathf.SmoothDamp(currentResourcesValue, finalResourcesValue, ref resourcesAnimationVelocity, Time.deltaTime * animationSmooth));
			resourcesLabel.text = string.Format(resourcesFormat, currentResourcesValue);
		}
	}
}
