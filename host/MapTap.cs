/// <summary>
/// `tap X Z` and the other gestures on the battle map, through the game camera.
/// </summary>
public static class MapTap {
	public static string Tap(float x, float z) {
		return "no battle map";
	}

	public static string DoubleTap(float x, float z) {
		return "no battle map";
	}

	public static string Drag(float x1, float z1, float x2, float z2) {
		return "no battle map";
	}
}
