// Stand-in for the Unity engine: AudioListener, the ears; its volume and pause are kept.
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
