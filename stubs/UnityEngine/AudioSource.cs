// Stand-in for the Unity engine: AudioSource, a holder of what it would play; a clip plays for its length.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		float startedAt;
		bool playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;

		public bool isPlaying {
			get {
				if (!playing || clip == null)
					return false;
				return Time.unscaledTime - startedAt < clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
			}
		}

		public void Play() {
			playing = true;
			startedAt = Time.unscaledTime;
		}

		public void Stop() { playing = false; }
	}
}
