/*
 * Each time the pooled effect is enabled, it resets its removal timer and replays the sound at a
 * random pitch.
 */
using UnityEngine;

public class AudioEffect : AutoRemoveEffect
{
    public AudioSource audioSource;
    public Interval pitchRange = new Interval(1.0f, 1.0f);

    void OnEnable()
    {
        timer = 0.0f;

        audioSource.Stop();
        audioSource.pitch = pitchRange.random;
        audioSource.Play();
    }
}
