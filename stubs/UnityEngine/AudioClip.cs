// Stand-in for the Unity engine: AudioClip, only a name and a length.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		AudioClip() { }

		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { objectName = name, length = (float)lengthSamples / frequency };
		}
	}
}
