// Stand-in for the Unity engine: Physics.Raycast. No code makes a collider, so a ray hits nothing.
namespace UnityEngine
{
	public class Physics
	{
		public static bool Raycast(Ray ray, float maxDistance, int layerMask) { return false; }
	}
}
