// Stand-in for the Unity engine: AudioListener, the ears; its volume is kept.
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
