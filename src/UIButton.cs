using System;
using UnityEngine;

/// <summary>
/// A button's area is a rectangle of size (world units in the UI camera's plane) centred on its
/// transform's position. A touch that begins inside it focuses it; it is clicked when that touch
/// ends inside it. A disabled button takes touches but raises nothing.
/// </summary>
public class UIButton : MonoBehaviour, UIEventListener {
	public Vector2 size = new Vector2(100f, 40f);
	public int depth;
	public UIButtonView view;
	public bool disable;
	public bool blink;

	public event Action<UIButton> onClicked;
	public event Action<UIButton> onFocused;

	public int order {
		get { return depth; }
	}

	public bool Contains(Ray ray) {
		Vector3 centre = transform.position;
		return new Rect(centre.x - size.x / 2f, centre.y - size.y / 2f, size.x, size.y).Contains(ray.origin);
	}

	public bool SetEvent(UITouch touch) {
		if (disable)
			return true;
		if (touch.phase == TouchPhase.Began) {
			if (onFocused != null)
				onFocused(this);
		} else if (touch.phase == TouchPhase.Ended && Contains(touch.ray)) {
			if (onClicked != null)
				onClicked(this);
		}
		return true;
	}
}
