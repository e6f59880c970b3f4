using System;
using UnityEngine;

/// <summary>
/// The orders of one unit. Free: it fires at the nearest enemy in range without moving. Move: it
/// walks to a point, ignoring enemies, and is Free again there. Attack: it follows its target
/// until in range, fires, and is Free again when the target is gone.
/// </summary>
public class UnitController {
	private const int SEARCH_DELAY = 5;
	// A chased target that moves this far from the unit's destination gets a new path.
	private const float CHASE_DELTA = 0.5f;

	public Unit.State state { get; private set; }
	public Target target { get; private set; }

	public event Action<Unit, Target> onUnitAttacked;

	private Unit unit;
	private bool shifting;
	private int tick;

	public UnitController(Unit unit) {
		this.unit = unit;

		unit.movement.onDestinationReached += OnMovementStopped;
		unit.movement.onStuck += OnMovementStopped;
	}

	public void MoveTo(Vector3 point) {
		SetTarget(null);
		shifting = false;
		state = Unit.State.Move;

		unit.movement.MoveTo(point);
	}

	/// <summary>
	/// A target this unit's weapon can't hit is ignored.
	/// </summary>
	public void Attack(Target target) {
		if (unit.weapon.CheckTarget(target)) {
			SetTarget(target);
			shifting = false;
			state = Unit.State.Attack;
		}
	}

	/// <summary>
	/// Fights back the given attacker.
	/// </summary>
	public void Defence(Target target) {
		Attack(target);
	}

	/// <summary>
	/// Moves to a better spot and keeps the target, firing whenever it is in range.
	/// </summary>
	public void Shift(Vector3 point) {
		shifting = true;
		unit.movement.MoveTo(point);
	}

	/// <summary>
	/// A unit hit by a living enemy fights back if it is Free, and tells its faction's support
	/// controller in any case.
	/// </summary>
	public void OnHit(Damage damage) {
		Target source = damage.source;

		if (source != null && source.alive) {
			if (state == Unit.State.Free) Defence(source);

			if (onUnitAttacked != null) onUnitAttacked(unit, source);
		}
	}

	public void Update() {
		// A destroyed target compares equal to null while the reference is still set.
		if ((object)target != null && !target.alive) {
			SetTarget(null);

			if (state == Unit.State.Attack) {
				state = Unit.State.Free;
				unit.movement.Stop();
			}
		}

		if (shifting && unit.movement.state == Movement.State.Staying) shifting = false;

		switch (state) {
			case Unit.State.Free:
				if (target != null && !unit.weapon.CheckRange(target)) SetTarget(null);

				if (target == null && ++tick % SEARCH_DELAY == 0) SetTarget(unit.weapon.FindTarget(unit.faction.targets));

				if (target != null) unit.weapon.Fire(target);
				break;

			case Unit.State.Move:
				if (unit.movement.state == Movement.State.Staying) state = Unit.State.Free;
				break;

			case Unit.State.Attack:
				if (unit.weapon.CheckRange(target)) {
					if (!shifting && unit.movement.state == Movement.State.Moving) unit.movement.Stop();

					unit.weapon.Fire(target);
				} else if (!shifting) {
					if (unit.movement.state == Movement.State.Staying || Utils.IsRangeHigh(unit.movement.destination, target.position, CHASE_DELTA))
						unit.movement.MoveTo(target.position);
				}
				break;
		}
	}

	public void Release() {
		SetTarget(null);

		unit.movement.onDestinationReached -= OnMovementStopped;
		unit.movement.onStuck -= OnMovementStopped;
	}

	private void SetTarget(Target value) {
		if (value == null) unit.weapon.Release();

		target = value;
	}

	private void OnMovementStopped(NavMeshMovement movement) {
		movement.Stop();
	}
}
