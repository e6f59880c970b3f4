/*
 * Emits particles at a point with a unit-speed direction made from defaultVelocity plus a random
 * offset, so the default up gives a spread biased upward.
 */
using UnityEngine;

public class LocalParticleSystem : MonoBehaviour
{
    public ParticleSystem localParticleSystem;
    public Vector3 defaultVelocity = Vector3.up;

    public void Emit(Vector3 position, int count = 1)
    {
        ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams()
        {
            position = position,
            velocity = (defaultVelocity + Random.insideUnitSphere).normalized
        };

        localParticleSystem.Emit(emitParams, count);
    }

    public void Clear()
    {
        localParticleSystem.Clear();
    }
}
