using System;
using UnityEngine;

/// <summary>
/// A tab of a group: clicked like a UIButton (same area: size around its position); the screen
/// that owns the group sets which tab is selected.
/// </summary>
public class UITabButton : MonoBehaviour, UIEventListener {
	public Vector2 size = new Vector2(100f, 40f);
	public int depth;
	public bool disable;
	public bool selected;

	public event Action<UITabButton> onClicked;

	public int order {
		get { return depth; }
	}

	public bool Contains(Ray ray) {
		Vector3 centre = transform.position;
		return new Rect(centre.x - size.x / 2f, centre.y - size.y / 2f, size.x, size.y).Contains(ray.origin);
	}

	public bool SetEvent(UITouch touch) {
		if (!disable && touch.phase == TouchPhase.Ended && Contains(touch.ray) && onClicked != null)
			onClicked(this);
		return true;
	}
}
