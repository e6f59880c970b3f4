/*
 * A timed notification that fades along a curve and eases toward a target position until its time
 * runs out.
 */
using UnityEngine;

public class UINotificationMessage : UIDynamicMessage {

	public float smooth;
	public AnimationCurve fadeAnimationCurve;

	private float time;
	private float timer;
	private Vector3 velocity;

	public void Show(Vector3 location, string text, float time) {
		Show(text);
		this.timer = this.time = time;
		SetAlphaParam(fadeAnimationCurve.Evaluate(0));
		localPosition = location;
	}

	public bool UpdateMessage(float deltaTime, Vector3 location) {
		if ((timer -= deltaTime) > 0) {
			// The curve input runs from 0 to 1 over the lifetime, so with time 3 and 1.5 s left it
			// reads the curve at 0.5. Returns false once the timer reaches zero.
			SetAlphaParam(fadeAnimationCurve.Evaluate(1 - timer/time));
			localPosition = Vector3.SmoothDamp(localPosition, location, ref velocity, smooth*deltaTime);
			return true;
		}else {
			return false;
		}
	}

	public override void SetAlphaParam(float value) {
		labelView.alpha = value;
		backgroundView.alpha = value;
	}
}
