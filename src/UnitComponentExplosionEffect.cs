/*
 * Explosion for one unit component that removes itself after delay. Instantiate activates a pooled
 * copy and sets its colour scheme and ground height.
 */
using UnityEngine;

public class UnitComponentExplosionEffect : AutoRemoveEffect
{
    public ExplosionParticleSystem explosionParticleSystem;
    public Material[] colorSchemes;

    public UnitComponentExplosionEffect Instantiate(Vector3 position, Quaternion rotation, int colorSchemeId, float groundHeight = 0.0f)
    {
        UnitComponentExplosionEffect effect = Instantiate<UnitComponentExplosionEffect>(position, rotation);

        // An out-of-range id leaves the copy's material as it was from earlier use.
        if (colorSchemeId < colorSchemes.Length)
        {
            effect.SetColorScheme(colorSchemeId);
        }

        effect.SetGroundHeight(groundHeight);

        return effect;
    }

    public void SetColorScheme(int id)
    {
        explosionParticleSystem.SetMaterial(colorSchemes[id]);
    }

    public void SetGroundHeight(float value)
    {
        explosionParticleSystem.groundHeight = value;
    }
}
