// Stand-in for the Unity engine: AudioMixerSnapshot; TransitionTo sounds nothing.
namespace UnityEngine.Audio
{
	public class AudioMixerSnapshot : Object
	{
		public void TransitionTo(float timeToReach) { }
	}
}
