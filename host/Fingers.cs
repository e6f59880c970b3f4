/*
 * Builds Touch values, sets them on Input and steps the engine one frame per phase. Each gesture
 * ends with a frame that has no touches, so the next one starts from a released screen. A tap is
 * Began then Ended. A drag or pinch adds ten Moved frames along a straight line, and each frame's
 * delta is measured from the previous point.
 */
using UnityEngine;

/// <summary>
/// Gives the engine the touches of a player's fingers, a frame at a time.
/// </summary>
public static class Fingers {
	private const int MOVE_FRAMES = 10;

	public static void Tap(Vector2 point) {
		Tap(point, 1);
	}

	public static void DoubleTap(Vector2 point) {
		Tap(point, 1);
		// The second tap carries tapCount 2, which is what marks it as a double tap.
		Tap(point, 2);
	}

	public static void Drag(Vector2 from, Vector2 to) {
		Frame(TouchPhase.Began, 1, from, Vector2.zero);
		Vector2 previous = from;
		for (int i = 1; i <= MOVE_FRAMES; i++) {
			// For example, from (0,0) to (100,0): i=1 gives (10,0) with delta (10,0), and i=10
			// lands exactly on `to`.
			Vector2 point = Vector2.Lerp(from, to, (float)i / MOVE_FRAMES);
			Frame(TouchPhase.Moved, 1, point, point - previous);
			previous = point;
		}
		Frame(TouchPhase.Ended, 1, to, Vector2.zero);
		Release();
	}

	/// <summary>
	/// Two fingers around the middle of the screen move apart (factor above 1) or together.
	/// </summary>
	public static void Pinch(float factor) {
		Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		// Each finger starts height/8 from the centre. At height 800 that is 100 px, and a factor
		// of 2 ends at 200.
		Vector2 start = new Vector2(Screen.height / 8f, 0f);
		Vector2 end = start * factor;
		Vector2 previous = start;
		Pair(TouchPhase.Began, centre, start, Vector2.zero);
		for (int i = 1; i <= MOVE_FRAMES; i++) {
			Vector2 offset = Vector2.Lerp(start, end, (float)i / MOVE_FRAMES);
			Pair(TouchPhase.Moved, centre, offset, offset - previous);
			previous = offset;
		}
		Pair(TouchPhase.Ended, centre, end, Vector2.zero);
		Release();
	}

	private static void Tap(Vector2 point, int tapCount) {
		Frame(TouchPhase.Began, tapCount, point, Vector2.zero);
		Frame(TouchPhase.Ended, tapCount, point, Vector2.zero);
		Release();
	}

	private static void Frame(TouchPhase phase, int tapCount, Vector2 point, Vector2 delta) {
		Input.SetTouches(MakeTouch(0, phase, tapCount, point, delta));
		EngineLoop.Step();
	}

	private static void Pair(TouchPhase phase, Vector2 centre, Vector2 offset, Vector2 delta) {
		// Finger 0 mirrors finger 1 through the centre, so its delta is negated.
		Input.SetTouches(MakeTouch(0, phase, 1, centre - offset, -delta), MakeTouch(1, phase, 1, centre + offset, delta));
		EngineLoop.Step();
	}

	private static void Release() {
		Input.SetTouches();
		EngineLoop.Step();
	}

	private static Touch MakeTouch(int fingerId, TouchPhase phase, int tapCount, Vector2 point, Vector2 delta) {
		Touch touch = new Touch();
		touch.fingerId = fingerId;
		touch.phase = phase;
		touch.tapCount = tapCount;
		touch.position = point;
		touch.deltaPosition = delta;
		return touch;
	}
}
