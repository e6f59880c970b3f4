using UnityEngine;

/// <summary>
/// One finger's touch as the UI sees it: its phase and its ray through the UI camera.
/// </summary>
public class UITouch {
	public TouchPhase phase { get; private set; }
	public Ray ray { get; private set; }

	public UITouch(TouchPhase phase, Ray ray) {
		this.phase = phase;
		this.ray = ray;
	}
}
