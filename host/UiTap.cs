using UnityEngine;

/// <summary>
/// `tap NAME`: touches the UI element (a button, a tab, or anything else that takes the UI's
/// touches) whose object path ends in NAME, at its screen point through its UI camera. When
/// several paths end so, it takes one on a shown screen first, then the one on top (highest order).
/// </summary>
public static class UiTap {
	public static string Tap(string name) {
		Transform found = null;
		Camera foundCamera = null;
		bool foundShown = false;
		int foundOrder = 0;
		foreach (GameObject go in EngineLoop.objects) {
			if (!go.activeInHierarchy)
				continue;
			string path = PathOf(go.transform);
			if (path != name && !path.EndsWith("/" + name))
				continue;
			UIEventListener listener = go.GetComponent<UIEventListener>();
			if (listener == null && go.GetComponent<InteractiveElement>() == null)
				continue;
			Camera camera = UiCamera(go.transform);
			if (camera == null)
				continue;
			bool shown = !UnderHiddenScreen(go.transform);
			int order = listener != null ? listener.order : int.MinValue;
			if (found == null || (shown && !foundShown) || (shown == foundShown && order > foundOrder)) {
				found = go.transform;
				foundCamera = camera;
				foundShown = shown;
				foundOrder = order;
			}
		}
		if (found == null)
			return "no UI element " + name;
		Vector3 point = foundCamera.WorldToScreenPoint(found.position);
		Fingers.Tap(new Vector2(point.x, point.y));
		return "";
	}

	private static string PathOf(Transform t) {
		string path = t.name;
		for (Transform p = t.parent; p != null; p = p.parent)
			path = p.name + "/" + path;
		return path;
	}

	/// <summary>
	/// The camera of the outermost UI controller above the element that has one.
	/// </summary>
	private static Camera UiCamera(Transform t) {
		Camera camera = null;
		for (; t != null; t = t.parent) {
			UIController controller = t.GetComponent<UIController>();
			if (controller != null && controller.uiCamera != null)
				camera = controller.uiCamera;
		}
		return camera;
	}

	private static bool UnderHiddenScreen(Transform t) {
		for (; t != null; t = t.parent) {
			UIScreen screen = t.GetComponent<UIScreen>();
			if (screen != null && !screen.show)
				return true;
		}
		return false;
	}
}
