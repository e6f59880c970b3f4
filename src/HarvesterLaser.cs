/*
 * Plays a harvesting beam. Play grows the ray along rayScaleVector over rayAnimationTime,
 * following the curve, and then the particle effect starts. Stop and Init hide the beam, and Init
 * also clears the particles.
 */
using UnityEngine;

public class HarvesterLaser : AObject {
	public AObject rayElement;
	public float rayAnimationTime = 1.0f;
	public AnimationCurve rayScaleAnimationCurve;
	public Vector3 rayScaleVector;
    public ParticleSystem effect;
    public AudioSource audioSource;
    private float rayAnimatationTimer;
    public bool isAnimate { get; private set; }

    private const float MIN_PITCH = 0.8f;
    private const float MAX_PITCH = 1.2f;

	public void Init() {
		isAnimate = false;
		effect.Clear();
		effect.Stop();
		rayElement.show = false;
	}

	public void Stop() {
		isAnimate = false;
        effect.Stop();
		rayElement.show = false;
	}

	public void Play() {
		isAnimate = true;
		// Axes set in rayScaleVector follow the curve while the rest stay 1; e.g. vector (0,0,1)
		// with the curve at 0 at the start gives scale (1,1,0).
		rayElement.localScale = Vector3.one - rayScaleVector + rayScaleVector * rayScaleAnimationCurve.Evaluate(0.0f);
		rayAnimatationTimer = rayAnimationTime;
		rayElement.show = true;
        audioSource.pitch = Random.Range(MIN_PITCH, MAX_PITCH);
    }

	void OnRayAnimationFinished() {
		effect.Play();
	}

	void Update() {
		if(isAnimate) {
			float deltaTime = Time.deltaTime;
			// Paused frames are skipped. With rayAnimationTime 0 the timer starts at 0, so this
			// branch never starts the effect.
			if(deltaTime > 0 && rayAnimatationTimer > 0) {
				rayAnimatationTimer -= deltaTime;
				rayElement.localScale = Vector3.one - rayScaleVector + rayScaleVector * rayScaleAnimationCurve.Evaluate(1.0f - rayAnimatationTimer / rayAnimationTime);
				if(rayAnimatationTimer <= 0) {
					OnRayAnimationFinished();
				}
			}
		}
	}
}
