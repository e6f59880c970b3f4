using UnityEngine;

/// <summary>
/// `tap X Z` and the other gestures on the battle map: the ground point (X, 0, Z) is turned into a
/// screen point through the game camera, and the fingers touch it there.
/// </summary>
public static class MapTap {
	public static string Tap(float x, float z) {
		Vector2 point;
		string error = ScreenPoint(x, z, out point);
		if (error != null)
			return error;
		Fingers.Tap(point);
		return "";
	}

	public static string DoubleTap(float x, float z) {
		Vector2 point;
		string error = ScreenPoint(x, z, out point);
		if (error != null)
			return error;
		Fingers.DoubleTap(point);
		return "";
	}

	public static string Drag(float x1, float z1, float x2, float z2) {
		Vector2 from, to;
		string error = ScreenPoint(x1, z1, out from);
		string toError = ScreenPoint(x2, z2, out to);
		if (error != null || toError != null)
			return error ?? toError;
		Fingers.Drag(from, to);
		return "";
	}

	/// <summary>
	/// A finger can only touch what the screen shows: a point off the screen is refused.
	/// </summary>
	static string ScreenPoint(float x, float z, out Vector2 point) {
		point = Vector2.zero;
		DynamicCamera dynamicCamera = Object.FindObjectOfType<DynamicCamera>();
		if (dynamicCamera == null || dynamicCamera.gameCamera == null)
			return "no battle map";
		Vector3 screen = dynamicCamera.gameCamera.WorldToScreenPoint(new Vector3(x, 0f, z));
		if (screen.x < 0f || screen.x > Screen.width || screen.y < 0f || screen.y > Screen.height)
			return "point " + x + " " + z + " is off the screen";
		point = new Vector2(screen.x, screen.y);
		return null;
	}
}
