/*
 * Fires two laser beams, one from each fire point, to points just beside the target's pivot. Fire
 * flashes the hit points, arms a timer for delay seconds and starts the sound if it is idle.
 * LateUpdate then redraws both beams every frame and ramps sound volume and pitch until the timer
 * runs out, when it hides the beams and stops the sound. Release ends all of it at once.
 */
using UnityEngine;

public class LaserFireAnimation : FireAnimation
{
    private const float FLASH_SIZE = 0.3f;
    private const float HIT_DIRECTION_OFFET = 0.15f;
    private const float HIT_RIGHT_OFFET = 0.1f;

    public float delay;
    public float soundAnimationTime = 0.25f;

    public Transform firePointA;
    public Transform firePointB;
    public LaserEffect laserEffect;
    public AudioSource audioSource;

    public AnimationCurve startVolumeAnimCurve;
    public AnimationCurve startPitchAnimCurve;

    private float soundAnimationTimer;
    private float timer;
    private Target target;
    private EffectsLibrary effectsLibrary;

    void Start()
    {
        effectsLibrary = EffectsLibrary.Find();
        laserEffect.Hide();
    }

    public override float Fire(Target target)
    {
        this.target = target;

        // Hit point A moves 0.1 to A's right and hit point B 0.1 to B's left, both 0.15 back along
        // their fire point's forward, so the two beams land apart.
        Vector3 hitPointOffsetA = target.pivot + firePointA.right * HIT_RIGHT_OFFET - firePointA.forward * HIT_DIRECTION_OFFET;
        Vector3 hitPointOffsetB = target.pivot - firePointB.right * HIT_RIGHT_OFFET - firePointB.forward * HIT_DIRECTION_OFFET;

        effectsLibrary.Emit(EffectsLibrary.EffectType.Flash, hitPointOffsetA, FLASH_SIZE);
        effectsLibrary.Emit(EffectsLibrary.EffectType.Flash, hitPointOffsetB, FLASH_SIZE);

        timer = delay;

        // Firing again while the sound plays keeps its ramp going instead of restarting it.
        if (!audioSource.isPlaying)
        {
            soundAnimationTimer = soundAnimationTime;
            audioSource.volume = startVolumeAnimCurve.Evaluate(0.0f);
            audioSource.pitch = startPitchAnimCurve.Evaluate(0.0f);

            audioSource.Play();
        }

        return delay;
    }

    void LateUpdate()
    {
        if (timer > 0.0f)
        {
            float deltaTime = Time.deltaTime;

            if (soundAnimationTimer > 0.0f)
            {
                soundAnimationTimer -= deltaTime;
                // Rises from 0 to 1 over the ramp; with soundAnimationTime 0.25 and 0.15 left it
                // is 0.4.
                float pitchFactor = Mathf.Clamp01(1.0f - soundAnimationTimer / soundAnimationTime);
                
                audioSource.volume = startVolumeAnimCurve.Evaluate(pitchFactor);
                audioSource.pitch = startPitchAnimCurve.Evaluate(pitchFactor);
            }

            if ((timer -= deltaTime) <= 0.0f)
            {
                laserEffect.Hide();
                audioSource.Stop();
            }
            else
            {
                // Recomputed each frame so the beams follow the fire points and the target as they
                // move.
                Vector3 hitPointOffsetA = target.pivot + firePointA.right * HIT_RIGHT_OFFET - firePointA.forward * HIT_DIRECTION_OFFET;
                Vector3 hitPointOffsetB = target.pivot - firePointB.right * HIT_RIGHT_OFFET - firePointB.forward * HIT_DIRECTION_OFFET;

                laserEffect.Cast(firePointA.position, hitPointOffsetA, firePointB.position, hitPointOffsetB);
            }
        }
    }

    public override void Release()
    {
        timer = 0.0f;

        audioSource.Stop();
        laserEffect.Hide();
    }
}
