using UnityEngine;

/// <summary>
/// Base of the UI's bars and panels. show shows or hides the container's GameObject; depth is its
/// place among the touch listeners (higher first).
/// </summary>
public class UIContainer : MonoBehaviour {
	public int depth;

	public virtual bool show {
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	public Transform uiTransform {
		get { return transform; }
	}

	public Vector3 position {
		get { return transform.position; }
	}

	public Vector3 localPosition {
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	public virtual void SetAlphaParam(float value) {
	}
}
