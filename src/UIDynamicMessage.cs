using UnityEngine;

/// <summary>
/// A message that comes and goes: Show sets its text and shows its GameObject, Hide hides it.
/// </summary>
public class UIDynamicMessage : MonoBehaviour {
	public UIText labelView;
	public UIView backgroundView;

	public Vector3 localPosition {
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	public void Show(string text) {
		labelView.text = text;
		gameObject.SetActive(true);
	}

	/// <summary>
	/// The font size only changes how big the text is drawn, so nothing keeps it here.
	/// </summary>
	public void Show(string text, Color color, float fontSize) {
		labelView.color = color;
		Show(text);
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

	public virtual void SetAlphaParam(float value) {
		labelView.alpha = value;
		backgroundView.alpha = value;
	}
}
