using UnityEngine;

/// <summary>
/// Anything that takes touches from UIController: the highest order first, among those that
/// contain the touch's ray. SetEvent returns true when it takes the touch; the taker then gets the
/// rest of that finger's touch (moves and end) even outside its area.
/// </summary>
public interface UIEventListener {
	int order { get; }
	bool Contains(Ray ray);
	bool SetEvent(UITouch touch);
}
