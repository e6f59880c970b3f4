/*
 * Explosion whose particle elements take a colour scheme and a ground height. Instantiate
 * activates a pooled copy, which fires the inherited particles, and then sets each of the copy's
 * elements to colorSchemes[colorSchemeId] and to the spawn height.
 */
using UnityEngine;

public class HarvesterExplosionEffect : ExplosionEffect
{
    public ExplosionParticleSystem[] elements;
    public Material[] colorSchemes;

    public HarvesterExplosionEffect Instantiate(Vector3 position, Quaternion rotation, int colorSchemeId)
    {
        HarvesterExplosionEffect effect = Instantiate<HarvesterExplosionEffect>(position, rotation);
        effect.SetColorScheme(colorSchemeId);
        effect.SetGroundHeight(position.y);
        
        return effect;
    }

    public void SetGroundHeight(float value)
    {
        for (int index = 0; index < elements.Length; index++)
        {
            elements[index].groundHeight = value;
        }
    }

    /// <summary>
    /// id must be a valid index into colorSchemes.
    /// </summary>
    public void SetColorScheme(int id)
    {
        Material colorScheme = colorSchemes[id];
        for (int index = 0; index < elements.Length; index++)
        {
            elements[index].SetMaterial(colorScheme);
        }
    }
}
