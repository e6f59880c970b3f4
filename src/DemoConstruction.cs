/*
 * Demo element that has the faction's constructor build a structure on a platform, either at once
 * or after delay seconds, and explodes it lifeTime seconds later when lifeTime is positive.
 */
using UnityEngine;

public class DemoConstruction : DemoElement
{
    public Platform platform;
    public bool forced;
    public int structureIndex;
    public float delay;
    public float lifeTime;

    private Faction faction;
    private Structure structure;

    public override void Init(Faction faction)
    {
        if (delay > 0)
        {
            // The faction is stored only for the delayed path, where DelayedInit reads it.
            this.faction = faction;
            Invoke("DelayedInit", delay);
        }
        else
        {
            structure = faction.constructor.ConstructStructure(platform, structureIndex, forced);

            if (lifeTime > 0)
            {
                Invoke("AutoDestroy", lifeTime);
            }
        }
    }

    void DelayedInit()
    {
        structure = faction.constructor.ConstructStructure(platform, structureIndex, forced);

        if (lifeTime > 0)
        {
            Invoke("AutoDestroy", lifeTime);
        }
    }

    void AutoDestroy()
    {
        structure.Explose();
    }
}
