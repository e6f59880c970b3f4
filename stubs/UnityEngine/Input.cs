// Stand-in for the Unity engine: Input, fed by the host (touches, keys); Down/Up states last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static Touch[] current = new Touch[0];
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		public static int touchCount { get { return current.Length; } }
		public static Touch GetTouch(int index) { return current[index]; }

		// stand-in only: what the fingers and the keys do before the next frame

		public static void SetTouches(params Touch[] touches) { current = (Touch[])touches.Clone(); }

		public static void PressKey(KeyCode key) {
			if (held.Add(key))
				down.Add(key);
		}

		public static void ReleaseKey(KeyCode key) {
			if (held.Remove(key))
				up.Add(key);
		}

		// end of a frame: ended touches are lifted, the others stay where they are, as a finger held still
		internal static void NextFrame() {
			down.Clear();
			up.Clear();
			var staying = new List<Touch>();
			foreach (Touch t in current) {
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
					continue;
				Touch s = t;
				s.phase = TouchPhase.Stationary;
				s.deltaPosition = Vector2.zero;
				staying.Add(s);
			}
			current = staying.ToArray();
		}
	}
}
