using UnityEngine;

/// <summary>
/// Base of the UI's visible parts. show shows or hides the element's GameObject.
/// </summary>
public class UIElement : MonoBehaviour {
	public float alpha = 1f;

	public virtual bool show {
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	public Vector3 position {
		get { return transform.position; }
		set { transform.position = value; }
	}

	public Quaternion rotation {
		get { return transform.rotation; }
		set { transform.rotation = value; }
	}

	public Vector3 scale {
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	public Vector3 localPosition {
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	public virtual void SetAlphaParam(float value) {
		alpha = value;
	}
}
