/*
 * One statistics row: a title over a colored background plus numeric labels, hidden by
 * deactivating its game object.
 */
using UnityEngine;

public class UIFactionField : UIContainer {

	private const int MAX_VALUE = 999999;
	public UIText tileLabel;
	public UIView backgroundView;
	public UIText[] valuesLabels;

	public bool hidden {
		set {
			gameObject.SetActive(!value);
		}
	}

	public void SetTitle(string title, Color color) {
		tileLabel.text = title;
		backgroundView.color = color;
	}

	public void SetValues(params int[] list) {
		for (int i = 0; i < valuesLabels.Length; i++) {
			if (i < list.Length) {
				// Values are capped for display, so 1234567 shows as 999999. Labels without a
				// matching value are cleared.
				valuesLabels[i].text = string.Format("{0}", Mathf.Min(list[i], MAX_VALUE));
			}else {
				valuesLabels[i].text = string.Empty;
			}
		}
	}
}
