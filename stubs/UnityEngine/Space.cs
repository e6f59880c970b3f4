// Stand-in for the Unity engine: Space, the coordinate space of Transform.Rotate (the scripts turn in their own).
namespace UnityEngine
{
	public enum Space
	{
		Self = 1
	}
}
