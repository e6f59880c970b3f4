/*
 * Keeps the list of one faction's living units and the subset the player has selected, and sends
 * attack and move orders to that selection. Units are added by Init and by the faction's
 * onElementAdded, and each unit's onDestroyed removes it from both lists. The events tell
 * listeners when the unit list changes, when a single unit or a group is selected, and when the
 * selection becomes empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitSelection : MonoBehaviour
{
    public event System.Action<UnitSelection> onSelectionEmpty;
    public event System.Action<UnitSelection, Unit> onUnitSelected;
    public event System.Action<UnitSelection, List<Unit>> onGroupSelected;
    public event System.Action<UnitSelection> onUnitsListUpdated;

    public float selectionRange = 1f;
    public float unitOffset = 1f;

    private List<Unit> selectedUnits = new List<Unit>();
    private List<Unit> units = new List<Unit>();
    private Unit.DistanceComparer distanceComparer = new Unit.DistanceComparer();

    public int selectedUnitsCount
    {
        get { return selectedUnits.Count; }
    }

    public int unitsCount
    {
        get { return units.Count; }
    }

    /// <summary>
    /// Returns the first tracked unit, or null when there are none; no averaging is done.
    /// </summary>
    public Unit GetAverageUnit()
    {
        return units.Count > 0 ? units[0] : null;
    }

    /// <summary>
    /// Registers units already in the faction without raising onUnitsListUpdated; later units
    /// arrive through OnElementAdded, which does raise it.
    /// </summary>
    public void Init(Faction faction)
    {
        faction.onElementAdded += OnElementAdded;

        for (int i = 0; i < faction.elements.Count; i++)
        {
            Unit unit = faction.elements[i] as Unit;

            if (unit != null)
            {
                unit.onDestroyed += OnUnitDestroyed;

                units.Add(unit);
            }
        }
    }

    private void OnElementAdded(Faction faction, Target element)
    {
        Unit unit = element as Unit;

        if (unit != null)
        {
            unit.onDestroyed += OnUnitDestroyed;

            units.Add(unit);

            if (onUnitsListUpdated != null) onUnitsListUpdated(this);
        }
    }

    public void SelectUnit(Unit unit)
    {
        Clear();
        AddUnit(unit);

        if (onUnitSelected != null) onUnitSelected(this, unit);
    }

    /// <summary>
    /// Adds every tracked unit not yet selected and returns how many were added; no selection event
    /// is raised.
    /// </summary>
    public int SelectAllUnits()
    {
        int selectCount = 0;
        for(int i = 0; i < units.Count; i++)
        {
            Unit unit = units[i];

            if(!selectedUnits.Contains(unit))
            {
                selectCount++;
                AddUnit(unit);
            }
        }

        return selectCount;
    }

    private void OnUnitDestroyed(Target target)
    {
        Unit removedUnit = (Unit)target;
        
        // Removing from the selection first lets onSelectionEmpty fire if this was the last
        // selected unit.
        if (selectedUnits.Contains(removedUnit))
            RemoveUnit(removedUnit);

        removedUnit.onDestroyed -= OnUnitDestroyed;

        units.Remove(removedUnit);

        if (onUnitsListUpdated != null) onUnitsListUpdated(this);
    }

    /// <summary>
    /// Grows the selection by chaining: each selected unit, in order, pulls in every unselected
    /// unit that Utils.IsRangeLow accepts within selectionRange of it. Newly added units are
    /// scanned as well, because the loop runs to the list's current end. So if A is near B and B is
    /// near C but A is far from C, clicking A still selects all three.
    /// </summary>
    public void SelectUnitsGroup(Unit target)
    {
        Clear();
        AddUnit(target);

        int i = 0;

        while (i < selectedUnits.Count)
        {
            Unit selectedUnit = selectedUnits[i++];

            for (int j = 0; j < units.Count; j++)
            {
                Unit unit = units[j];
                if (!selectedUnits.Contains(unit))
                {
                    if(Utils.IsRangeLow(selectedUnit.position, unit.position, selectionRange))
                    {
                        AddUnit(unit);
                    }
                }
            }
        }

        if (onGroupSelected != null) onGroupSelected(this, selectedUnits);
    }

    public void Attack(Target target)
    {
        for (int i = 0; i < selectedUnits.Count; i++)
            selectedUnits[i].Attack(target);
    }

    /// <summary>
    /// Spreads the selection around point. Each unit aims at point plus half of unitOffset in its
    /// direction from the group's centre, then is pushed away from earlier destinations closer than
    /// unitOffset by the missing distance. With unitOffset 1, units at (-2,0,0) and (2,0,0) and
    /// point (10,0,0), destinations are (9.5,0,0) and (10.5,0,0), exactly 1 apart, so there is no
    /// push.
    /// </summary>
    public void MoveTo(Vector3 point)
    {
        int count = selectedUnitsCount;


        if(count > 1)
        {
            Vector3 center = Vector3.zero;

            List<Vector3> positions = new List<Vector3>();

            for(int i = 0; i < selectedUnits.Count; i++)
            {
                center += selectedUnits[i].position;
            }

            center /= count;

            distanceComparer.point = point;
            // Sorting reorders selectedUnits itself, so the selection keeps this order afterwards;
            // the order also decides which units claim destinations first.
            selectedUnits.Sort(distanceComparer);

            for(int i = 0; i < selectedUnits.Count; i++)
            {
                Unit unit = selectedUnits[i];
                Vector3 dir = (unit.position - center).normalized;
                Vector3 destination = point + dir * unitOffset / 2;

                for (int ii = 0; ii < positions.Count; ii++)
                {
                    float dist = Vector3.Distance(positions[ii], destination);
                    if (dist < unitOffset)
                    {
                        destination += (destination - positions[ii]).normalized * (unitOffset - dist);
                    }
                }

                positions.Add(destination);
                unit.MoveTo(destination);
            }
        }
        else
        {
            selectedUnits[0].MoveTo(point);
        }

    }

    /// <summary>
    /// Has no duplicate check; SelectAllUnits and SelectUnitsGroup test Contains before calling it.
    /// </summary>
    public void AddUnit(Unit unit)
    {
        unit.SetSelect(true);
        selectedUnits.Add(unit);
    }

    public void RemoveUnit(Unit unit)
    {
        unit.SetSelect(false);
        selectedUnits.Remove(unit);

        // Fires whenever the last unit leaves, including during Clear, so clearing a non-empty
        // selection raises it exactly once.
        if (selectedUnits.Count == 0 && onSelectionEmpty != null) onSelectionEmpty(this);
    }

    public void Clear()
    {
        while (selectedUnits.Count > 0)
            RemoveUnit(selectedUnits[0]);
    }
}
