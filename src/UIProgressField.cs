using UnityEngine;

/// <summary>
/// A value shown as a text and a bar.
/// </summary>
public class UIProgressField : MonoBehaviour {
	public UIText valueLabel;
	public UIProgressBar progressBar;

	public void SetValue(string text, float progress) {
		valueLabel.text = text;
		progressBar.progress = progress;
	}
}
