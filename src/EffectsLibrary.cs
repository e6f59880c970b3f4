/*
 * Scene-wide table of particle systems addressed by EffectType. Find caches the first instance
 * found in a static field. Every Emit overload ends in the first one, which fills any value it is
 * not given from the chosen system's own start size, lifetime and colour, and uses zero velocity
 * when none is passed.
 */
using UnityEngine;

public class EffectsLibrary : MonoBehaviour
{
    private const int DEFAULT_COUNT = 1;

    /// <summary>
    /// Each value, cast to int, indexes particleSystems, so the array order must follow this list;
    /// e.g. Glow is 2 and uses particleSystems[2].
    /// </summary>
    public enum EffectType
    {
        Track,
        Tracer,
        Glow,
        ShellExplosion,
        Scorch,
        RocketSmoke,
        Explosion,
        Shell,
        FootTrack,
        Dust,
        Flash
    }

    public ParticleSystem[] particleSystems;

    private static EffectsLibrary effectsLibraryReference;

    /// <summary>
    /// A destroyed instance compares equal to null in Unity, so the cache is refreshed by a new
    /// search. If no instance exists, every call searches again and returns null.
    /// </summary>
    public static EffectsLibrary Find()
    {
        if (effectsLibraryReference == null)
        {
            effectsLibraryReference = (EffectsLibrary)FindObjectOfType(typeof(EffectsLibrary));
        }

        return effectsLibraryReference;
    }

    /// <summary>
    /// Overrides only position, velocity, size, lifetime and colour, and the other particle
    /// properties come from the system's settings. All count particles share these values.
    /// </summary>
    public void Emit(ParticleSystem particleSystem, Vector3 position, Vector3 velocity, float size, float lifeTime, Color color, int count = DEFAULT_COUNT)
    {
        ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams()
        {
            position = position,
            velocity = velocity,
            startSize = size,
            startLifetime = lifeTime,
            startColor = color
        };
        particleSystem.Emit(emitParams, count);
    }

    /// <summary>
    /// Uses the index as given and emits a single particle.
    /// </summary>
    public void Emit(int index, Vector3 position, Vector3 velocity, float size, float lifeTime, Color color)
    {
        Emit(particleSystems[index], position, velocity, size, lifeTime, color, DEFAULT_COUNT);
    }

    public void Emit(EffectType effect, Vector3 position, Vector3 velocity, float size, float lifeTime, Color color)
    {
        Emit((int)effect, position, velocity, size, lifeTime, color);
    }

    public void Emit(EffectType effect, Vector3 position, Vector3 velocity)
    {
        ParticleSystem ps = particleSystems[(int)effect];

        Emit(ps, position, velocity, ps.startSize, ps.startLifetime, ps.startColor, DEFAULT_COUNT);
    }

    public void Emit(EffectType effect, Vector3 position, Vector3 velocity, float lifeTime)
    {
        ParticleSystem ps = particleSystems[(int)effect];

        Emit(ps, position, velocity, ps.startSize, lifeTime, ps.startColor, DEFAULT_COUNT);
    }

    public void Emit(EffectType effect, Vector3 position, Vector3 velocity, float size, float lifeTime)
    {
        ParticleSystem ps = particleSystems[(int)effect];

        Emit(ps, position, velocity, size, lifeTime, ps.startColor, DEFAULT_COUNT);
    }

    /// <summary>
    /// The overloads that take no velocity emit with zero velocity.
    /// </summary>
    public void Emit(EffectType effect, Vector3 position, float size)
    {
        ParticleSystem ps = particleSystems[(int)effect];

        Emit(ps, position, Vector3.zero, size, ps.startLifetime, ps.startColor, DEFAULT_COUNT);
    }

    public void Emit(EffectType effect, Vector3 position, float size, float lifeTime)
    {
        ParticleSystem ps = particleSystems[(int)effect];

        Emit(ps, position, Vector3.zero, size, lifeTime, ps.startColor, DEFAULT_COUNT);
    }

    public void Emit(EffectType effect, Vector3 position, float size, Color color)
    {
        ParticleSystem ps = particleSystems[(int)effect];

        Emit(ps, position, Vector3.zero, size, ps.startLifetime, color, DEFAULT_COUNT);
    }

    public void Emit(EffectType effect, Vector3 position)
    {
        ParticleSystem ps = particleSystems[(int)effect];

        Emit(ps, position, Vector3.zero, ps.startSize, ps.startLifetime, ps.startColor, DEFAULT_COUNT);
    }

    /// <summary>
    /// Argument types pick the overload: Emit(type, p, 3) emits three particles, while Emit(type,
    /// p, 3f) sets size 3 instead.
    /// </summary>
    public void Emit(EffectType effect, Vector3 position, int count)
    {
        ParticleSystem ps = particleSystems[(int)effect];

        Emit(ps, position, Vector3.zero, ps.startSize, ps.startLifetime, ps.startColor, count);
    }

    public void Emit(EffectType effect, Vector3 position, Color color)
    {
        ParticleSystem ps = particleSystems[(int)effect];

        Emit(ps, position, Vector3.zero, ps.startSize, ps.startLifetime, color, DEFAULT_COUNT);
    }
}
