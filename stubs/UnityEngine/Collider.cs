// Stand-in for the Unity engine: Collider, a shape that Physics.Raycast can hit.
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		internal static readonly List<Collider> colliders = new List<Collider>();

		protected Collider() { colliders.Add(this); }

		public bool enabled { get; set; } = true;

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = new RaycastHit();
			float distance;
			Vector3 normal;
			if (!Intersect(ray, out distance, out normal) || distance > maxDistance)
				return false;
			hitInfo.point = ray.GetPoint(distance);
			hitInfo.normal = normal;
			hitInfo.distance = distance;
			hitInfo.collider = this;
			return true;
		}

		// distance along the ray to where it enters the shape; a ray that starts inside hits nothing, as in Unity
		internal abstract bool Intersect(Ray ray, out float distance, out Vector3 normal);
	}
}
