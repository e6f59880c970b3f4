using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the fingers on the screen into gestures on the map: a touch picks the registered
/// element that its ray through gameCamera passes within bound of the pivot (highest priority
/// first), or the ground (the plane y = 0). A touch that stays within dragThreshold pixels is a
/// tap (a double tap when the touch's tapCount is 2 or more); one that goes further drags a
/// movable element or pans; two or more fingers are a multi-touch and pinch to zoom.
/// The map only gets the fingers that the UI leaves: as the UI's listener of lowest order, under
/// its UIController and its screen, it is handed each touch that begins on no UI element while
/// its screen is shown; the gestures are read in LateUpdate, after the UI has taken its touches.
/// </summary>
public class InteractiveElementController : MonoBehaviour, UIEventListener {
	private enum State {
		None,
		Touch,
		Drag,
		MultiTouch
	}

	public Camera gameCamera;
	public float dragThreshold = 10f;

	public event Action<Vector3> onTouchBegan;
	public event Action<Vector3, Vector2> onTouchMoved;
	public event Action<Vector3> onTouchEnded;
	public event Action<Vector3> onTap;
	public event Action<int> onMultiTouch;
	public event Action<float> onZoom;
	public event Action<InteractiveElementController> onSelectionCancel;
	public event Action<InteractiveElement> onElementTouch;
	public event Action<InteractiveElement> onElementTap;
	public event Action<InteractiveElement> onElementDoubleTap;
	public event Action<InteractiveElement, Vector3> onElementMoved;
	public event Action<InteractiveElement, Vector3> onElementSwipe;
	public event Action<InteractiveElement, InteractiveElement> onElementAssist;
	public event Action<InteractiveElement> onElementSelectionCancel;

	// Filled before Awake too: elements register from their own Awake.
	private List<InteractiveElement> elements = new List<InteractiveElement>();

	// Touches begun this frame that the UI handed over, and the fingers that are the map's.
	private int givenTouches;
	private HashSet<int> fingers = new HashSet<int>();
	private List<Touch> touches = new List<Touch>();

	private State state;
	private Vector2 startPosition;
	private InteractiveElement element;
	private int touchCount;
	private float pinchDistance;

	private static InteractiveElementController controllerReference;

	public static InteractiveElementController Find() {
		if (controllerReference == null) {
			controllerReference = FindObjectOfType<InteractiveElementController>();
		}
		return controllerReference;
	}

	public void AddElement(InteractiveElement interactiveElement) {
		elements.Add(interactiveElement);
	}

	public void RemoveElement(InteractiveElement interactiveElement) {
		elements.Remove(interactiveElement);
	}

	public int order {
		get { return int.MinValue; }
	}

	public bool Contains(Ray ray) {
		return true;
	}

	public bool SetEvent(UITouch touch) {
		if (touch.phase == TouchPhase.Began) {
			givenTouches++;
		}
		return true;
	}

	void LateUpdate() {
		touches.Clear();
		for (int i = 0; i < Input.touchCount; i++) {
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Began && givenTouches > 0) {
				givenTouches--;
				fingers.Add(touch.fingerId);
			}
			if (fingers.Contains(touch.fingerId)) {
				touches.Add(touch);
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
					fingers.Remove(touch.fingerId);
				}
			}
		}
		givenTouches = 0;

		int count = touches.Count;
		if (count > 1) {
			UpdateMultiTouch(count);
		} else if (count == 1) {
			// After a multi-touch the fingers left must all be lifted before a new gesture.
			if (state != State.MultiTouch) {
				UpdateTouch(touches[0]);
			}
		} else if (state == State.MultiTouch) {
			state = State.None;
		}
		touchCount = count;
	}

	private void UpdateTouch(Touch touch) {
		Vector3 point = GetGroundPoint(touch.position);
		switch (touch.phase) {
			case TouchPhase.Began:
				state = State.Touch;
				startPosition = touch.position;
				element = GetElement(touch.position, null);
				if (onTouchBegan != null) {
					onTouchBegan(point);
				}
				if (element != null && onElementTouch != null) {
					onElementTouch(element);
				}
				break;
			case TouchPhase.Moved:
				if (state == State.Touch && (touch.position - startPosition).magnitude > dragThreshold) {
					state = State.Drag;
					// Only a movable element is dragged; from any other the finger pans the map.
					if (element != null && !element.movable) {
						CancelElement();
					}
				}
				if (state == State.Drag) {
					if (element != null) {
						if (onElementMoved != null) {
							onElementMoved(element, point);
						}
					} else if (onTouchMoved != null) {
						onTouchMoved(point, touch.deltaPosition);
					}
				}
				break;
			case TouchPhase.Ended:
				if (state == State.None) {
					break;
				}
				if (onTouchEnded != null) {
					onTouchEnded(point);
				}
				if (state == State.Touch) {
					Tap(touch, point);
				} else if (element != null) {
					InteractiveElement target = GetElement(touch.position, element);
					if (target != null) {
						if (onElementAssist != null) {
							onElementAssist(element, target);
						}
					} else if (onElementSwipe != null) {
						onElementSwipe(element, point);
					}
				}
				element = null;
				state = State.None;
				break;
			case TouchPhase.Canceled:
				if (state == State.None) {
					break;
				}
				if (onTouchEnded != null) {
					onTouchEnded(point);
				}
				CancelElement();
				state = State.None;
				break;
		}
	}

	private void Tap(Touch touch, Vector3 point) {
		bool doubleTap = touch.tapCount > 1;
		if (element != null) {
			if (doubleTap) {
				if (onElementDoubleTap != null) {
					onElementDoubleTap(element);
				}
			} else if (onElementTap != null) {
				onElementTap(element);
			}
		} else if (doubleTap) {
			// A double tap on the ground drops the selection.
			if (onSelectionCancel != null) {
				onSelectionCancel(this);
			}
		} else if (onTap != null) {
			onTap(point);
		}
	}

	private void UpdateMultiTouch(int count) {
		if (state != State.MultiTouch) {
			// A second finger ends what the first one was doing.
			CancelElement();
			state = State.MultiTouch;
		}
		float distance = (touches[0].position - touches[1].position).magnitude;
		if (count != touchCount) {
			pinchDistance = distance;
			if (onMultiTouch != null) {
				onMultiTouch(count);
			}
		} else if (distance != pinchDistance) {
			// Fingers moving apart give a positive delta (pixels): zoom in.
			float delta = distance - pinchDistance;
			pinchDistance = distance;
			if (onZoom != null) {
				onZoom(delta);
			}
		}
	}

	private void CancelElement() {
		if (element != null && onElementSelectionCancel != null) {
			onElementSelectionCancel(element);
		}
		element = null;
	}

	private Vector3 GetGroundPoint(Vector2 screenPoint) {
		Ray ray = gameCamera.ScreenPointToRay(screenPoint);
		return Utils.GetPointOnRay(ray.origin, ray.direction, 0f);
	}

	/// <summary>
	/// The element of highest priority whose pivot lies closer to the ray than its bound; among
	/// equals the one nearest the ray.
	/// </summary>
	private InteractiveElement GetElement(Vector2 screenPoint, InteractiveElement exclude) {
		Ray ray = gameCamera.ScreenPointToRay(screenPoint);
		InteractiveElement result = null;
		float resultDistance = 0f;
		for (int i = elements.Count - 1; i >= 0; i--) {
			InteractiveElement candidate = elements[i];
			if (candidate == null) {
				// Destroyed without unregistering.
				elements.RemoveAt(i);
				continue;
			}
			if (candidate == exclude || candidate.disable || !candidate.gameObject.activeInHierarchy) {
				continue;
			}
			float distance = Vector3.Cross(ray.direction, candidate.pivot - ray.origin).magnitude;
			if (distance < candidate.bound) {
				if (result == null || candidate.priority > result.priority || (candidate.priority == result.priority && distance < resultDistance)) {
					result = candidate;
					resultDistance = distance;
				}
			}
		}
		return result;
	}
}
