/*
 * Explosion that fires its particles as soon as it is enabled: glow and explosion at an offset
 * point, a scorch at its own position, and an optional sound effect. It then removes itself once
 * delay seconds have passed.
 */
using UnityEngine;

public class ExplosionEffect : Effect
{
    public float delay = 2.0f;
    public float glowSize = 2.0f;
    public float exposionSize = 2.0f;
    public float scorchSize = 2.0f;
    public float scorchTime = 2.0f;

    public Vector3 effectOffset = Vector3.up;
    public Effect soundEffect;

    private EffectsLibrary effectsLibraryReference;
    protected float timer;

    /// <summary>
    /// Looked up on first use, and looked up again if the cached instance is gone.
    /// </summary>
    EffectsLibrary effectsLibrary
    {
        get
        {
            if (effectsLibraryReference == null)
            {
                effectsLibraryReference = EffectsLibrary.Find();
            }

            return effectsLibraryReference;
        }
    }

    void OnEnable()
    {
        timer = 0.0f;

        // The offset is in the effect's local space, so it follows the effect's rotation and
        // scale; the default puts it one unit along local up.
        Vector3 scatterPosition = goTransform.TransformPoint(effectOffset);

        effectsLibrary.Emit(EffectsLibrary.EffectType.Glow, scatterPosition, glowSize);
        effectsLibrary.Emit(EffectsLibrary.EffectType.Explosion, scatterPosition, exposionSize);
        effectsLibrary.Emit(EffectsLibrary.EffectType.Scorch, position, scorchSize, scorchTime);

        if (soundEffect != null)
        {
            soundEffect.Instantiate(position, rotation);
        }
    }

    void FixedUpdate()
    {
        if ((timer += Time.deltaTime) > delay)
        {
            Remove();
        }
    }
}
