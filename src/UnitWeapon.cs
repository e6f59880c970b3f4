using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gun of a unit or turret. It fires once every reloadTime while it has a target in range;
/// a shot deals dps * reloadTime, raised by the owner faction's weapons level, and lands when the
/// fire animation says.
/// </summary>
public class UnitWeapon : UnitComponent {
	public enum Type {
		AntiGround,
		AntiAir,
		Universal
	}

	private const float WEAPON_UPGRADE_RATE = 0.1f;

	public Type type;
	public float dps;
	public float range;
	public float reloadTime = 1f;
	public FireAnimation fireAnimation;

	private float timer;

	public float groundDPS { get { return type != Type.AntiAir ? dps : 0f; } }
	public float airDPS { get { return type != Type.AntiGround ? dps : 0f; } }

	public bool CheckTarget(Target target) {
		switch (type) {
			case Type.AntiGround: return target.type == Target.Type.Ground;
			case Type.AntiAir: return target.type == Target.Type.Air;
			default: return true;
		}
	}

	/// <summary>
	/// In range when the target's edge (its bound around it) is within range of the owner.
	/// </summary>
	public bool CheckRange(Target target) {
		return Utils.IsRangeLow(owner.position, target.position, range + target.bound);
	}

	/// <summary>
	/// The nearest living target in range that this weapon can hit, or null.
	/// </summary>
	public Target FindTarget(List<Target> targets) {
		Target nearest = null;
		float minRangeSqr = float.PositiveInfinity;

		for (int i = 0; i < targets.Count; i++) {
			Target target = targets[i];

			if (target.alive && CheckTarget(target) && CheckRange(target)) {
				float rangeSqr = (target.position - owner.position).sqrMagnitude;

				if (rangeSqr < minRangeSqr) {
					minRangeSqr = rangeSqr;
					nearest = target;
				}
			}
		}

		return nearest;
	}

	/// <summary>
	/// Called every step while the target is in range; shoots when reloaded.
	/// </summary>
	public void Fire(Target target) {
		if (timer > 0f) return;

		timer = reloadTime;

		float delay = fireAnimation != null ? fireAnimation.Fire(target) : 0f;
		float damage = dps * reloadTime * (1f + WEAPON_UPGRADE_RATE * owner.faction.upgradesController.weaponsUpgrade.level);

		HitController.Find().Add(target, damage, delay, owner);
	}

	public void Release() {
		if (fireAnimation != null) fireAnimation.Release();
	}

	void Update() {
		if (timer > 0f) timer -= Time.deltaTime;
	}
}
