using UnityEngine;

/// <summary>
/// The ground rectangle, size wide (x) and deep (z) around its position, that the game camera
/// may not leave.
/// </summary>
public class CameraBorder : AObject {
	public Vector2 size = new Vector2(100f, 100f);

	private static CameraBorder borderReference;

	public static CameraBorder Find() {
		if (borderReference == null) {
			borderReference = FindObjectOfType<CameraBorder>();
		}
		return borderReference;
	}

	public Vector3 CheckPosition(Vector3 point) {
		Vector3 centre = position;
		point.x = Mathf.Clamp(point.x, centre.x - size.x / 2f, centre.x + size.x / 2f);
		point.z = Mathf.Clamp(point.z, centre.z - size.y / 2f, centre.z + size.y / 2f);
		return point;
	}
}
