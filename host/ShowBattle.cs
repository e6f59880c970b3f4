using System.Text;

/// <summary>
/// The `show` part for a battle: each faction's resources, supply, control points and elements.
/// </summary>
public static class ShowBattle {
	public static void Print(StringBuilder text) {
	}
}
