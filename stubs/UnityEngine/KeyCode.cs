// Stand-in for the Unity engine: KeyCode (Unity's value for the one key that the game reads).
namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27
	}
}
