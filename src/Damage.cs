/// <summary>
/// One hit: the damage before the target's armour, and who dealt it (null when nobody did).
/// </summary>
public class Damage {
	public float value;
	public Target source;

	public Damage(float value, Target source) {
		this.value = value;
		this.source = source;
	}
}
