/// <summary>
/// A defence structure: once built, its weapon fires at the nearest enemy in range.
/// </summary>
public class Turret : Structure {
	private const int DELAY = 5;

	public UnitWeapon weapon;

	public Target target { get; private set; }

	public override float attackRange { get { return weapon.range; } }
	public override float groundDPS { get { return weapon.groundDPS; } }
	public override float airDPS { get { return weapon.airDPS; } }

	public override void Init(Faction faction) {
		weapon.owner = this;

		base.Init(faction);
	}

	void FixedUpdate() {
		if (!ready || !alive) return;

		if (target != null && (!target.alive || !weapon.CheckRange(target))) {
			target = null;
			weapon.Release();
		}

		// A destroyed target compares equal to null, so it is replaced here too.
		if (target == null && GetTick(DELAY)) target = weapon.FindTarget(faction.targets);

		if (target != null) weapon.Fire(target);
	}

	protected override void OnDestroyed() {
		weapon.Release();
	}
}
