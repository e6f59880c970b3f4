// Stand-in for the Unity engine: Space, the coordinate space of Transform.Rotate and Translate.
namespace UnityEngine
{
	public enum Space
	{
		World,
		Self
	}
}
