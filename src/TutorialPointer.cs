/*
 * Highlights a point or a tracked interactive element: the cursor ring pulses around the target's
 * bound, and after each Select the cursor and marker fade in over animationTime before the marker
 * starts pulsing too.
 */
using UnityEngine;

public class TutorialPointer : AObject
{
	public UICursor cursor;
	public UICursor marker;
	public AnimationCurve cursorAnimationCurve;
	public AnimationCurve markerAnimationCurve;
	public AnimationCurve fadeAnimationCurve;
	public float cursorAnimationArea = 0.25f;
	public float markerAnimationArea = 1f;
	public float animationSpeed = 1f;
	public float animationTime = 0.25f;

	private float cursorTimer;
	private float markerTimer;
	private float animationTimer;
	private float area;
	private InteractiveElement target;

	void Update()
	{
		if (show) {
			if (target != null) {
				position = target.position;
			}

			// Unscaled time keeps the pointer animating while the game is paused.
			float deltaTime = Time.unscaledDeltaTime;
			// PingPong folds the timer into 0 to 1 and back, so a timer of 1.3 reads as 0.7 on the
			// curve.
			cursor.SetArea(Vector2.one * (area + cursorAnimationArea * cursorAnimationCurve.Evaluate(Mathf.PingPong(cursorTimer, 1f))));
			cursorTimer += deltaTime * animationSpeed;

			if (animationTimer > 0.0f) {
				float t = 1.0f - animationTimer/animationTime;
				cursor.SetAlpha(fadeAnimationCurve.Evaluate(t));
				marker.SetAlpha(fadeAnimationCurve.Evaluate(t));
				marker.SetArea(Vector2.one * markerAnimationCurve.Evaluate(t));
				animationTimer -= deltaTime;
			}
			else {
				marker.SetArea(Vector2.one * markerAnimationArea * cursorAnimationCurve.Evaluate(Mathf.PingPong(markerTimer, 1f)));
				markerTimer += deltaTime * animationSpeed;
			}
		}
	}

	public void Select(Vector3 point, float bound)
	{
		target = null;
		cursorTimer = 0f;
		markerTimer = 0f;
		animationTimer = animationTime;
		position = point;
		area = bound;
		show = true;
	}

	public void Select(InteractiveElement element, Color color)
	{
		cursor.SetColor(color);
		marker.SetColor(color);
		Select(element);
	}

	public void Select(InteractiveElement element)
	{
		target = element;
		cursorTimer = 0f;
		// Unlike the point overload, this one leaves markerTimer as it is, so the marker pulse
		// resumes from its last phase.
		animationTimer = animationTime;
		position = element.position;
		area = element.bound;
		show = true;
	}

	public void Hide()
	{
		target = null;
		show = false;
	}
}
