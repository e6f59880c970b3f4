using UnityEngine;

/// <summary>
/// A queued order's button: the unit's icon and the order's progress.
/// </summary>
public class UIOrderButtonView : UIButtonView {
	public UIProgressBar progressBar;

	public float progress {
		set { progressBar.progress = value; }
	}
}
