/// <summary>
/// The mirror of an opponent's turret in a match over the network: it fires at the target the
/// opponent names.
/// </summary>
public class TurretAvatar : StructureAvatar {
	public UnitWeapon weapon;

	private Target target;

	public override void Init(Faction faction) {
		weapon.owner = this;

		base.Init(faction);
	}

	public void SetTarget(Target value) {
		if (value == null) weapon.Release();

		target = value;
	}

	void FixedUpdate() {
		if (ready && alive && target != null && target.alive && weapon.CheckRange(target)) weapon.Fire(target);
	}

	protected override void OnDestroyed() {
		weapon.Release();
	}
}
