using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A combat unit made of a platform and a weapon. Its orders go to its controller.
/// </summary>
public class Unit : Target {
	public enum State {
		Free,
		Move,
		Attack
	}

	public NavMeshMovement movement;
	public TargetFogController fogController;
	public UnitExplosionEffect explosionEffect;
	public UnitAvatar avatar;

	public UnitPlatform platform { get; private set; }
	public UnitWeapon weapon { get; private set; }
	public UnitController controller { get; private set; }
	public int supply { get; private set; }

	/// <summary>
	/// Counts the hits taken; the computer opponent reads and resets it.
	/// </summary>
	public int mark { get; set; }

	public override float attackRange { get { return weapon.range; } }
	public override float groundDPS { get { return weapon.groundDPS; } }
	public override float airDPS { get { return weapon.airDPS; } }

	/// <summary>
	/// Everything the faction's listeners read (controller, supply, type) is set before the unit
	/// joins the faction.
	/// </summary>
	public void Init(Faction faction, UnitPlatform unitPlatform, UnitWeapon unitWeapon) {
		platform = unitPlatform;
		weapon = unitWeapon;

		type = platform.type;
		health = platform.health + weapon.health;
		supply = Mathf.RoundToInt(platform.supply + weapon.supply);

		controller = new UnitController(this);

		movement.SetType(type);
		movement.SetSpeed(platform.speed + weapon.speed);
		movement.Init();
		// A new unit stands where it is made: its destination is its place, not the origin.
		movement.Stop(true);

		base.Init(faction);

		fogController.Init(faction.ally);
	}

	public void MoveTo(Vector3 point) {
		controller.MoveTo(point);
	}

	public void Attack(Target target) {
		controller.Attack(target);
	}

	public void Shift(Vector3 point) {
		controller.Shift(point);
	}

	void FixedUpdate() {
		if (alive) controller.Update();
	}

	public override void Hit(Damage damage) {
		base.Hit(damage);

		if (alive) controller.OnHit(damage);
	}

	public override void Explose() {
		if (explosionEffect != null) explosionEffect.Instantiate(this);

		Destroy();
	}

	public override void Destroy() {
		controller.Release();

		base.Destroy();

		movement.Release();
		Remove();
	}

	public class DistanceComparer : Comparer<Unit> {
		public Vector3 point;

		public override int Compare(Unit a, Unit b) {
			float aMag = (point - a.position).sqrMagnitude;
			float bMag = (point - b.position).sqrMagnitude;
			return aMag == bMag ? 0 : aMag < bMag ? -1 : 1;
		}
	}
}
