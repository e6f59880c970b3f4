/*
 * A UIElement holding a progress value set by the fields and views that own it; SetActive shows or
 * hides its GameObject.
 */
using UnityEngine;

public class UIProgressBar : UIElement {
	public float progress;

	public void SetActive(bool value) {
		gameObject.SetActive(value);
	}
}
