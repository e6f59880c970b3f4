using UnityEngine;

/// <summary>
/// The mirror of an opponent's unit in a match over the network: it moves where the opponent
/// says and fires at the target the opponent names. It takes no damage itself; the opponent's side
/// counts it.
/// </summary>
public class UnitAvatar : Target {
	public AvatarMovement movement;
	public TargetFogController fogController;
	public UnitExplosionEffect explosionEffect;

	public UnitPlatform platform { get; private set; }
	public UnitWeapon weapon { get; private set; }

	private Target target;

	public void Init(Faction faction, UnitPlatform unitPlatform, UnitWeapon unitWeapon) {
		platform = unitPlatform;
		weapon = unitWeapon;

		type = platform.type;
		health = platform.health + weapon.health;

		movement.Init();

		base.Init(faction);

		fogController.Init(faction.ally);
	}

	public void SyncPosition(Vector3 position, Vector3 velocity, float timeDelay) {
		movement.SyncPosition(position, velocity, timeDelay);
	}

	public void SetTarget(Target value) {
		if (value == null) weapon.Release();

		target = value;
	}

	void FixedUpdate() {
		if (alive && target != null && target.alive && weapon.CheckRange(target)) weapon.Fire(target);
	}

	public override void Hit(Damage damage) { }

	public override void Explose() {
		if (explosionEffect != null) explosionEffect.Instantiate(this);

		Destroy();
	}

	public override void Destroy() {
		weapon.Release();

		base.Destroy();

		movement.Release();
		Remove();
	}
}
