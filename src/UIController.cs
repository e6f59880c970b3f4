using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A part of the UI. The root controller (the one with uiCamera set, an orthographic camera
/// looking along +z without rotation) turns the engine's touches into UITouch rays through that
/// camera and hands each touch that begins to the listeners under it (UIEventListener: buttons,
/// tabs, the mini map), highest order first, skipping those under a hidden screen: the first one
/// that contains the ray and takes it gets the rest of that finger's touch.
/// It also keeps one screen at a time shown among the screens under it (see UIScreen).
/// </summary>
public class UIController : MonoBehaviour {
	public Camera uiCamera;

	private Dictionary<int, UIEventListener> touched = new Dictionary<int, UIEventListener>();

	public bool show {
		get { return gameObject.activeInHierarchy; }
	}

	public static T Find<T>() where T : UIScreen {
		return FindObjectOfType<T>();
	}

	/// <summary>
	/// Hides every other shown screen under this controller, dialogs too.
	/// </summary>
	internal virtual void HideScreens(UIScreen screen) {
		foreach (UIScreen other in GetComponentsInChildren<UIScreen>())
			if (other != screen && other.show)
				other.Disappear();
	}

	private void Update() {
		if (uiCamera == null)
			return;
		for (int i = 0; i < Input.touchCount; i++) {
			Touch finger = Input.GetTouch(i);
			UITouch touch = new UITouch(finger.phase, uiCamera.ScreenPointToRay(finger.position));
			UIEventListener listener;
			if (finger.phase == TouchPhase.Began) {
				foreach (UIEventListener candidate in GetListeners()) {
					if (candidate.Contains(touch.ray) && candidate.SetEvent(touch)) {
						touched[finger.fingerId] = candidate;
						break;
					}
				}
			} else if (touched.TryGetValue(finger.fingerId, out listener)) {
				if (finger.phase == TouchPhase.Ended || finger.phase == TouchPhase.Canceled)
					touched.Remove(finger.fingerId);
				listener.SetEvent(touch);
			}
		}
	}

	private IEnumerable<UIEventListener> GetListeners() {
		return GetComponentsInChildren<UIEventListener>()
			.Where(listener => !UnderHiddenScreen(((Component)listener).transform))
			.OrderByDescending(listener => listener.order)
			.ThenBy(listener => IsDisabled(listener))
			.ToList();
	}

	// Among listeners of one order a disabled button comes last: a free button that the orders bar
	// left where an active one now stands must not take that button's touches.
	private static bool IsDisabled(UIEventListener listener) {
		UIButton button = listener as UIButton;
		return button != null && button.disable;
	}

	private static bool UnderHiddenScreen(Transform element) {
		for (Transform t = element; t != null; t = t.parent) {
			UIScreen screen = t.GetComponent<UIScreen>();
			if (screen != null && !screen.show)
				return true;
		}
		return false;
	}
}
