// Stand-in for the Unity engine: AudioMixer.
namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
	}
}
