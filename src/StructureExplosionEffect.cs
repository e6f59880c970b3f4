/*
 * Pooled explosion for structures. Instantiate activates a copy and calls Emit on it. Emit fires
 * explosion and glow particles at an offset point, gives each particle element a colour scheme and
 * a ground height, and spawns the optional sound. FixedUpdate removes the copy once delay seconds
 * have passed after Emit.
 */
using UnityEngine;

public class StructureExplosionEffect : Effect
{
    /// <summary>
    /// The overload that takes element rotations sets the ground height this far above the spawn y.
    /// </summary>
    private const float GROUND_OFFSET = 0.25f;

    public float delay = 2.0f;
    public float glowSize = 4.0f;
    public float exposionSize = 2.0f;

    public Vector3 effectOffset = Vector3.up;

    public ExplosionParticleSystem[] explosionElements;
    public Material[] colorSchemes;
    public Effect soundEffect;

    private EffectsLibrary effectsLibraryReference;
    protected float timer;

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

    public StructureExplosionEffect Instantiate(Vector3 position, Quaternion rotation, int colorSchemeId)
    {
        StructureExplosionEffect effect = Instantiate<StructureExplosionEffect>(position, rotation);

        effect.Emit(colorSchemeId, position.y);

        return effect;
    }

    public StructureExplosionEffect Instantiate(Vector3 position, Quaternion rotation, int colorSchemeId, params Quaternion[] rotations)
    {
        StructureExplosionEffect effect = Instantiate<StructureExplosionEffect>(position, rotation);
        effect.SetElementsRotations(rotations);
        effect.Emit(colorSchemeId, position.y + GROUND_OFFSET);

        return effect;
    }

    /// <summary>
    /// Rotations pair with elements by index. Extra rotations are ignored, and elements without one
    /// keep their current rotation.
    /// </summary>
    public void SetElementsRotations(params Quaternion[] rotations)
    {
        for (int index = 0; index < rotations.Length; index++)
        {
            if (index < explosionElements.Length)
            {
                explosionElements[index].rotation = rotations[index];
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// The timer restarts here rather than on enable. An out-of-range colorSchemeId leaves each
    /// element's material as it was, possibly from an earlier use of this pooled copy.
    /// </summary>
    public virtual void Emit(int colorSchemeId, float groundHeight)
    {
        timer = 0.0f;
        
        Vector3 scatterPosition = goTransform.TransformPoint(effectOffset);

        effectsLibrary.Emit(EffectsLibrary.EffectType.Explosion, scatterPosition, exposionSize);
        effectsLibrary.Emit(EffectsLibrary.EffectType.Glow, scatterPosition, glowSize);

        for (int index = 0; index < explosionElements.Length; index++)
        {
            if(colorSchemeId < colorSchemes.Length)
                explosionElements[index].SetMaterial(colorSchemes[colorSchemeId]);

            explosionElements[index].groundHeight = groundHeight;
        }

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
