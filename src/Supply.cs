/// <summary>
/// A supply depot: once built, it raises its faction's supply limit until it is gone.
/// </summary>
public class Supply : Structure {
	public int supplyResources = 5;

	protected override void OnConstructionCompleted() {
		faction.AddSupplyResources(supplyResources);

		base.OnConstructionCompleted();
	}

	protected override void OnDestroyed() {
		if (ready) faction.RemoveSupplyResources(supplyResources);
	}
}
