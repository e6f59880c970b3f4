/*
 * Runs faction upgrades on a built armory: while ready and idle it polls the faction's upgrades
 * controller every DELAY ticks, binds itself to the active upgrade, and advances it each physics
 * step until the upgrade reports completion or cancellation.
 */
using UnityEngine;

public class Armory : Structure
{
	private const int DELAY = 5;

	public UpgradesController.Upgrade upgrade { get; private set; }

	void Start()
	{
		RandomizeTick(20);
	}

	void FixedUpdate()
	{
		if(ready) {
			if(upgrade == null) {
				if(GetTick(DELAY)) {
					upgrade = faction.upgradesController.GetActiveUprade();
					if(upgrade != null) {
						upgrade.SetArmory(this);
						// Both events share one handler, which unsubscribes and unbinds so a later
						// poll can pick up another upgrade.
						upgrade.onUpgradeCompleted += OnUpgradeRemoved;
						upgrade.onUpgradeCanceled += OnUpgradeRemoved;
					}
				}
			}else{
				upgrade.Update(Time.deltaTime);
			}
		}
	}

	private void OnUpgradeRemoved(UpgradesController.Upgrade upgrade)
	{
		upgrade.onUpgradeCompleted -= OnUpgradeRemoved;
		upgrade.onUpgradeCanceled -= OnUpgradeRemoved;
		upgrade.SetArmory(null);
		this.upgrade = null;
	}

	protected override void OnConstructionCompleted()
	{
		base.OnConstructionCompleted();

		faction.upgradesController.AddArmory(this);
	}

	protected override void OnDestroyed()
	{
		if(upgrade != null) {
			upgrade.onUpgradeCompleted -= OnUpgradeRemoved;
			upgrade.onUpgradeCanceled -= OnUpgradeRemoved;
			upgrade.SetArmory(null);
			upgrade = null;
		}
	}
}
