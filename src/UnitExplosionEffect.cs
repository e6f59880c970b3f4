/*
 * Explosion for a whole unit. Each Instantiate overload activates a copy at the unit's pose and
 * spawns separate explosions for the unit's platform and weapon in the faction's colour scheme. It
 * then calls Emit on the copy, which places explosion and glow at the unit's pivot, a scorch at
 * the copy's position and the optional sound. The copy removes itself delay seconds after Emit.
 */
using UnityEngine;

public class UnitExplosionEffect : Effect
{
    public float glowSize = 2.0f;
    public float delay = 2.0f;
    public float exposionSize = 2.0f;
    public float scorchSize = 2.0f;
    public float scorchTime = 2.0f;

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

    public UnitExplosionEffect Instantiate(UnitAvatar avatar)
    {
        UnitExplosionEffect effect = Instantiate<UnitExplosionEffect>(avatar.position, avatar.rotation);

        int colorSchemeId = avatar.faction.colorSchemeId;

        // Component debris uses the unit's height as its ground height, not the component's own
        // height.
        avatar.platform.explosionEffect.Instantiate(avatar.platform.position, avatar.platform.rotation, colorSchemeId, avatar.position.y);
        avatar.weapon.explosionEffect.Instantiate(avatar.weapon.position, avatar.weapon.rotation, colorSchemeId, avatar.position.y);
        effect.Emit(avatar.pivot, true);

        return effect;
    }

    public UnitExplosionEffect Instantiate(Unit unit)
    {
        UnitExplosionEffect effect = Instantiate<UnitExplosionEffect>(unit.position, unit.rotation);

        int colorSchemeId = unit.faction.colorSchemeId;

        unit.platform.explosionEffect.Instantiate(unit.platform.position, unit.platform.rotation, colorSchemeId, unit.position.y);
        unit.weapon.explosionEffect.Instantiate(unit.weapon.position, unit.weapon.rotation, colorSchemeId, unit.position.y);
        effect.Emit(unit.pivot, true);

        return effect;
    }

    /// <summary>
    /// The timer restarts here rather than on enable. Explosion and glow sit at point, while the
    /// scorch and the sound use this object's own position.
    /// </summary>
    public void Emit(Vector3 point, bool scorch = true)
    {
        timer = 0.0f;

        effectsLibrary.Emit(EffectsLibrary.EffectType.Explosion, point, exposionSize);
        effectsLibrary.Emit(EffectsLibrary.EffectType.Glow, point, glowSize);
        
        if (scorch)
        {
            effectsLibrary.Emit(EffectsLibrary.EffectType.Scorch, position, scorchSize, scorchTime);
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
