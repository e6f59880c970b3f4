using System;

/// <summary>
/// The start points of a map, one for each player, in player order.
/// </summary>
[Serializable]
public class MapStartConfiguration {
	public ControlPoint[] startPoints;
}
