/*
 * Makes a faction's units support each other. Whenever a tracked unit's controller reports an
 * attack, every other tracked unit in the Free state within supportRange of it is ordered to
 * defend against the same target. Units are tracked from Init and onElementAdded, and are dropped,
 * with both handlers removed, when destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitSupportController : MonoBehaviour
{
    public float supportRange = 3f;

    private List<Unit> units = new List<Unit>();

    public void Init(Faction faction)
    {
        faction.onElementAdded += OnFactionElementAdded;

        for(int i = 0; i < faction.elements.Count; i++)
        {
            Unit unit = faction.elements[i] as Unit;
            if (unit != null)
            {
                AddUnit(unit);
            }
        }
    }

    private void OnFactionElementAdded(Faction faction, Target target)
    {
        Unit unit = target as Unit;
        if (unit != null)
        {
            AddUnit(unit);
        }
    }

    private void AddUnit(Unit unit)
    {
        unit.onDestroyed += OnUnitDestroyed;
        unit.controller.onUnitAttacked += OnUnitAttacked;
        units.Add(unit);
    }

    private void RemoveUnit(Unit unit)
    {
        unit.onDestroyed -= OnUnitDestroyed;
        unit.controller.onUnitAttacked -= OnUnitAttacked;
        units.Remove(unit);
    }

    private void OnUnitDestroyed(Target target)
    {
        RemoveUnit((Unit)target);
    }

    private void OnUnitAttacked(Unit unit, Target target)
    {
        for(int i = 0; i < units.Count; i++)
        {
            Unit otherUnit = units[i];

            // The attacked unit itself is skipped, and units in any state other than Free keep
            // their current order.
            if (otherUnit != unit && otherUnit.controller.state == Unit.State.Free && Utils.IsRangeLow(unit.position, otherUnit.position, supportRange))
                otherUnit.controller.Defence(target);
        }
    }
}
