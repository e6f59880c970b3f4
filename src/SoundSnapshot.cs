/*
 * Plays a clip from a movable source after moving it to the given point.
 */
using UnityEngine;

public class SoundSnapshot : AObject
{
	public AudioSource audioSource;

	public void Play(AudioClip clip, Vector3 point)
	{
		audioSource.Stop();
		position = point;
		audioSource.clip = clip;
		audioSource.Play();
	}
}
