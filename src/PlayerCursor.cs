/*
 * Shows command feedback in three modes: a point marker that grows and fades over animationTime, a
 * target marker that follows a target with its bound added to the size, and a line from a dragged
 * element to a point. SetPoint, SetTarget and SetLine pick the mode, and Update advances it each
 * frame. Clear hides both visuals and drops the element and target. Instantiate copies the prefab,
 * places it and clears it, so it starts hidden.
 */
using UnityEngine;

public class PlayerCursor : AObject {

    public enum AnimationType {
        None,
        Point,
        Target
    }

    public UICursor pointCursor;
    public Color defaultColor = Color.white;

    public AnimationCurve pointCursorAnimationCurve;
    public AnimationCurve pointCursorFadeCurve;
    public Color targetColor = Color.red;

    public Renderer linePointRenderer;
    public UILine line;

    public float pointerOffset;

	public float animationTime;

    /// <summary>
    /// Selects which animation Update runs; None means no marker animation, while the line branch
    /// depends only on element.
    /// </summary>
    AnimationType type;
    
    float timer;
	public InteractiveElement element { get; private set; }
	public InteractiveElement target { get; private set; }

    /// <summary>
    /// Taken once in Start from the main camera and used for every later line.
    /// </summary>
    Vector3 cameraDirection;

	void Start () {
        cameraDirection = Camera.main.transform.forward;
	}

    public PlayerCursor Instantiate (Vector3 point) {
        PlayerCursor result = Instantiate (this);
		result.name = name;
        result.position = point;
        result.Clear ();

        return result;
    }

    /// <summary>
    /// Restarts the marker at curve time 0 with a full timer, dropping any line element or target.
    /// </summary>
    public void SetPoint (Vector3 point) {
        position = point;

        pointCursor.SetArea (Vector2.one * pointCursorAnimationCurve.Evaluate (0.0f));
        pointCursor.SetColor (defaultColor);
        pointCursor.SetAlpha (pointCursorFadeCurve.Evaluate (0.0f));
        timer = animationTime;

        type = AnimationType.Point;
		
		element = null;
		target = null;

        pointCursor.show = true;
        line.show = false;
    }

    /// <summary>
    /// Leaves type and timer unchanged; Update draws the line from this element for as long as
    /// element is set.
    /// </summary>
    public void SetLine (InteractiveElement element, Vector3 point) {
        this.element = element;

        position = point;

		target = null;

        pointCursor.show = false;
        line.show = true;
    }

    /// <summary>
    /// The marker is sized to the target's bound plus the curve value, so larger targets get a
    /// larger ring.
    /// </summary>
    public void SetTarget (InteractiveElement target) {
        this.target = target;
        position = target.position;
        pointCursor.SetArea (Vector2.one * (target.bound + pointCursorAnimationCurve.Evaluate (0)));
        pointCursor.SetColor (targetColor);
        pointCursor.SetAlpha (pointCursorFadeCurve.Evaluate (0.0f));
        timer = animationTime;

        type = AnimationType.Target;
        
        element = null;

        pointCursor.show = true;
        line.show = false;
    }

    /// <summary>
    /// t runs from 0 to 1 as the timer counts down: with animationTime 0.5 and 0.2 seconds left, t
    /// is 1 - 0.2/0.5 = 0.6. When the timer runs out or the target becomes null, the marker hides
    /// and type returns to None.
    /// </summary>
    void Update () {
        switch (type) {
            case AnimationType.Point:
                if ((timer -= Time.deltaTime) > 0) {
                    float t = 1.0f - timer / animationTime;
                    pointCursor.SetArea (Vector2.one * pointCursorAnimationCurve.Evaluate (t));
                    pointCursor.SetAlpha (pointCursorFadeCurve.Evaluate (t));
                } else {
					pointCursor.show = false;
                    type = AnimationType.None;
                }
                break;

            case AnimationType.Target:
                if (target != null) {
                    // The marker follows the target's pivot every frame while it animates.
                    position = target.pivot;
                    if ((timer -= Time.deltaTime) > 0) {
                        float t = 1.0f - timer / animationTime;
                        pointCursor.SetArea (Vector2.one * (target.bound + pointCursorAnimationCurve.Evaluate (t)));
                        pointCursor.SetAlpha (pointCursorFadeCurve.Evaluate (t));
                    } else {
                        pointCursor.show = false;
                        type = AnimationType.None;
                    }
                } else {
                    pointCursor.show = false;
                    type = AnimationType.None;
                }
                break;
        }

        // The source comes from Utils.GetPointOnRay with the element pivot, the stored camera
        // direction and the cursor height. When IsRangeLow reports the two points within bound
        // plus pointerOffset, the line and its end point are hidden. Otherwise the line is trimmed
        // by the element bound at the source and by pointerOffset at the cursor.
        if (element != null) {
            Vector3 source = Utils.GetPointOnRay (element.pivot, cameraDirection, position.y);

            if (Utils.IsRangeLow (source, position, element.bound + pointerOffset)) {
                line.visible = linePointRenderer.enabled = false;
            } else {
                line.visible = linePointRenderer.enabled = true;

                Vector3 direction = (position - source).normalized;
                line.SetPoints (position - direction * pointerOffset, source + direction * element.bound);
            }

        } 
    }

	public void Clear () {
		element = null;

		target = null;

		pointCursor.show = false;
		line.show = false;
	}
}
