/// <summary>
/// The chassis of a unit: it decides whether the unit walks or flies, and which weapons fit it.
/// </summary>
public class UnitPlatform : UnitComponent {
	public Target.Type type;
	public UnitWeapon[] weapons;
}
