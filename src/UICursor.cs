using UnityEngine;

/// <summary>
/// A marker drawn around a point of the battlefield: its area is its scale.
/// </summary>
public class UICursor : MonoBehaviour {
	public Color color = Color.white;

	public bool show {
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	public void SetArea(Vector2 size) {
		transform.localScale = new Vector3(size.x, size.y, 1f);
	}

	public void SetColor(Color value) {
		color = new Color(value.r, value.g, value.b, color.a);
	}

	public void SetAlpha(float value) {
		color.a = value;
	}
}
