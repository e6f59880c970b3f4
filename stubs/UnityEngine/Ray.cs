// Stand-in for the Unity engine: Ray (its direction is kept normalized).
namespace UnityEngine
{
	public struct Ray
	{
		Vector3 rayOrigin;
		Vector3 rayDirection;

		public Ray(Vector3 origin, Vector3 direction) {
			rayOrigin = origin;
			rayDirection = direction.normalized;
		}

		public Vector3 origin { get { return rayOrigin; } }

		public Vector3 direction { get { return rayDirection; } }

		public override string ToString() { return "Origin: " + rayOrigin + ", Dir: " + rayDirection; }
	}
}
