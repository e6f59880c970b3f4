using UnityEngine;

/// <summary>
/// A named value of a params list; value is shown by valueLabel.
/// </summary>
public class UIParamField : MonoBehaviour {
	public UIText valueLabel;

	public string value {
		get { return valueLabel.text; }
		set { valueLabel.text = value; }
	}
}
