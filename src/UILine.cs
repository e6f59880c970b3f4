using UnityEngine;

/// <summary>
/// A line between two points: placed at the first point, turned toward the second and stretched
/// along its z axis to their distance. visible hides the drawing while show keeps the object.
/// </summary>
public class UILine : MonoBehaviour {
	public bool visible = true;

	public bool show {
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	public void SetPoints(Vector3 from, Vector3 to) {
		Vector3 direction = to - from;
		transform.position = from;
		transform.rotation = Quaternion.LookRotation(direction);
		Vector3 scale = transform.localScale;
		scale.z = direction.magnitude;
		transform.localScale = scale;
	}
}
