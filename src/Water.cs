/*
 * Animates a water material by scrolling two wave textures and oscillating their blend. Each
 * texture drifts toward its own random direction, and a new direction is picked after a random
 * number of seconds from offetRandomDirectionRange.
 */
using UnityEngine;

public class Water : MonoBehaviour {
	public Material material;
	public float offsetSpeed = 1f;
	public Interval offetRandomDirectionRange = new Interval(1f, 5f);
	public float blendSpeed = 1f;
	public Interval blendRange = new Interval(0f, 1f);

	Vector2 offsetA;
	Vector2 offsetB;
	Vector2 offsetVectorA;
	Vector2 offsetVectorB;
	Vector2 offsetDirectionA;
	Vector2 offsetDirectionB;

	float timerA;
	float timerB;
	float blend;

	const string BLEND_RANGE = "_Blend";
	const string WAVE_TEX_A = "_WaveTexA";
	const string WAVE_TEX_B = "_WaveTexB";

	void Start () {
		offsetVectorA = offsetDirectionA = Random.insideUnitCircle.normalized;
		offsetVectorB = offsetDirectionB = Random.insideUnitCircle.normalized;

		timerA = offetRandomDirectionRange.random;
		timerB = offetRandomDirectionRange.random;
	}

	void Update () {
		float deltaTime = Time.deltaTime;

		if ((timerA -= deltaTime) <= 0f) {
			offsetDirectionA = Random.insideUnitCircle.normalized;
			timerA = offetRandomDirectionRange.random;
		}

		if ((timerB -= deltaTime) <= 0f) {
			offsetDirectionB = Random.insideUnitCircle.normalized;
			timerB = offetRandomDirectionRange.random;
		}

		// Using deltaTime as the Lerp factor eases the scroll vector toward the new direction over
		// time instead of turning it at once.
		offsetVectorA = Vector2.Lerp(offsetVectorA, offsetDirectionA, deltaTime);
		offsetVectorB = Vector2.Lerp(offsetVectorB, offsetDirectionB, deltaTime);

		offsetA += offsetVectorA * offsetSpeed * deltaTime;
		offsetB += offsetVectorB * offsetSpeed * deltaTime;

		material.SetTextureOffset(WAVE_TEX_A, offsetA);
		material.SetTextureOffset(WAVE_TEX_B, offsetB);

		blend += blendSpeed * deltaTime;

		// Maps the sine from -1..1 to 0..1 and then into blendRange. One full cycle takes 2π /
		// blendSpeed seconds, about 6.3 seconds at the default speed.
		material.SetFloat(BLEND_RANGE, blendRange.Lerp((Mathf.Sin(blend) + 1f) / 2f));
	}
}
