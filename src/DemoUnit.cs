/*
 * Demo element that builds a unit of the given platform and weapon at its own transform and lowers
 * it to healthRate of its health. It then optionally selects the unit, orders an attack on target
 * at once or after attackDelay, and explodes it after lifeTime when that is positive.
 */
using UnityEngine;

public class DemoUnit : DemoElement
{
    public int weapon;
    public int platform;
    public float healthRate = 1;
    public Target target;
    public float lifeTime;
    public float attackDelay;
    public bool selected;

    private Unit unit;

    public override void Init(Faction faction)
    {
        unit = faction.constructor.ConstructUnit(transform.position, transform.rotation, platform, weapon);
        // The damage is health * (1 - healthRate): with health 100 and healthRate 0.25 the unit
        // takes 75, and healthRate 1 deals 0.
        unit.Hit(new Damage(unit.health * (1 - healthRate), null));
        if (selected)
        {
            unit.SetSelect(true);
        }

        if (target != null)
        {
            if (attackDelay > 0)
            {
                Invoke("Attack", attackDelay);
            }
            else
            {
                Attack();
            }
        }


        if (lifeTime > 0)
        {
            Invoke("AutoDestroy", lifeTime);
        }
    }

    void AutoDestroy()
    {
        unit.Explose();
    }

    void Attack()
    {
        unit.Attack(target);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawCube(transform.position, Vector3.one * 0.25f);

        if (target != null)
        {
            Gizmos.DrawLine(transform.position, target.position);
        }
    }
}
