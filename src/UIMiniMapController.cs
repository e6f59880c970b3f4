using UnityEngine;

using System;

public class UIMiniMapController : UIContainer, UIEventListener {

	public Vector2 size;

	public event Action<UIMiniMapController, Vector2> onMiniMapTap;
	public event Action<UIMiniMapController, Vector2> onMiniMapTouch;
	public event Action<UIMiniMapController, Vector2, Vector2> onMiniMapMove;

	private bool isFocused;
	private Vector3 touchPoint;

	private Rect bound {
		get {
			var centrePosition = position;
			return new Rect(centrePosition.x - size.x/2.0f, centrePosition.y - size.y/2.0f, size.x, size.y);
		}
	}

	public int order {
		get{
			return depth;
		}
	}

	public bool Contains(Ray ray) {
		return show && bound.Contains(ray.origin);
	}

	public bool SetEvent(UITouch touch) {
		switch (touch.phase) {
			case TouchPhase.Began:
				isFocused = true;
				touchPoint = uiTransform.InverseTransformPoint(touch.ray.origin);
				if (onMiniMapTouch != null) {
					onMiniMapTouch(this, new Vector2(touchPoint.x/(size.x/2.0f), touchPoint.y/(size.y/2.0f)));
				}
				break;
			case TouchPhase.Moved:
				if (isFocused && onMiniMapMove != null) {
					var point = uiTransform.InverseTransformPoint(touch.ray.origin);
					var delta = point - touchPoint;
					onMiniMapMove(this, new Vector2(touchPoint.x/(size.x/2.0f), touchPoint.y/(size.y/2.0f)), new Vector2(delta.x/(size.x/2.0f), delta.y/(size.y/2.0f)));
				}
				break;
			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				if (isFocused) {
					if (onMiniMapTap != null) {
						var point = uiTransform.InverseTransformPoint(touch.ray.origin);
						onMiniMapTap(this, new Vector2(point.x/(size.x/2.0f), point.y/(size.y/2.0f)));
					}
					isFocused = false;
				}
				break;
		}
		return true;
	}

	void OnDrawGizmos() {
	#if !UNITY_WINRT
		if (show) {
			Gizmos.color = Color.blue;
			Gizmos.DrawWireCube(position, new Vector3(size.x, size.y, 0));
		}
	#endif
	}
}
