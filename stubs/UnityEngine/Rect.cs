// Stand-in for the Unity engine: Rect.
namespace UnityEngine
{
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Also accepts negative sizes; Unity's one-argument Contains then returns false.
		/// </summary>
		public bool Contains(Vector2 point) {
			return point.x >= Mathf.Min(x, x + width) && point.x < Mathf.Max(x, x + width)
				&& point.y >= Mathf.Min(y, y + height) && point.y < Mathf.Max(y, y + height);
		}

		public bool Contains(Vector3 point) { return Contains((Vector2)point); }

		public override string ToString() {
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
		}
	}
}
