/*
 * Shows a message made of a label, a background and an icon, fading them together through a curve.
 * Show lays out the background and icon from the text width and starts a fade-in. Hide starts a
 * fade-out, and Update steps the timer each frame on unscaled time until the state settles at
 * Showed or Hidden.
 */
using UnityEngine;

public class UITaskMessage : UIElement {

	public UIText labelView;
	public UITextRenderer textRenderer;

	public UIView backgroundView;
	public MeshEditor backgroundEditor;

	public UIView iconView;

	public float borderOffset;
	public float iconSize;
	public float iconOffset;

	public AnimationCurve fadeAnimationCurve;
	
	public float animationTime;

	private State state;
	public enum State{ Hidden, FadeIn, FadeOut, Showed };

	private float timer;

	public override bool show {
		
		get {
			return base.show;
		}
		set {
			base.show = value;
			// Children are shown only while the element is shown and the state is not Hidden.
			labelView.show = value && (state != State.Hidden);
			backgroundView.show = value && (state != State.Hidden);
			iconView.show = value && (state != State.Hidden);
		}

	}

	public void Show (string text) {
		labelView.text = text;
		Vector2 backgroundSize = backgroundEditor.size;
		float width = textRenderer.textWidth;
		// Text 100, border 10 and icon 20 give a width of 140.
		backgroundSize.x = width + borderOffset * 2 + iconSize;
		backgroundEditor.size = backgroundSize;
		Vector3 backgroundLocalPosition = backgroundView.localPosition;
		// Label at x 0 with width 140 and border 10 puts the background at -60.
		backgroundLocalPosition.x = labelView.localPosition.x - backgroundSize.x/2 + borderOffset;
		backgroundView.localPosition = backgroundLocalPosition;

		Vector3 iconLocalPosition = iconView.localPosition;
		// The icon sits left of the text, iconOffset beyond its start.
		iconLocalPosition.x = labelView.localPosition.x - width - iconOffset;
		iconView.localPosition = iconLocalPosition;

		timer = animationTime;
		state = State.FadeIn;
		SetAlphaParam(fadeAnimationCurve.Evaluate(0));
		// Reassigning runs the setter again, so the children appear now that the state is FadeIn.
		show = show;
	}
	public void Hide () {
		timer = animationTime;
		state = State.FadeOut;
	}
	private void Update () {
		switch(state) {
			case State.FadeIn:
				if(timer > 0) {
					// Unscaled time keeps fades running when timeScale is zero.
					timer -= Time.unscaledDeltaTime;
					// Progress runs from 0 to 1; the timer can drop below zero, so the last sample
					// may go slightly past 1.
					SetAlphaParam(fadeAnimationCurve.Evaluate(1-timer/animationTime));
				} else {
					state = State.Showed;
				}
				break;
			case State.FadeOut:
				if(timer > 0) {
					timer -= Time.unscaledDeltaTime;
					SetAlphaParam(fadeAnimationCurve.Evaluate(timer/animationTime));
				} else {
					state = State.Hidden;
				}
				break;
			default:
			break;
		}
		 
	}
	public override void SetAlphaParam(float value) {
		labelView.alpha = value;
		backgroundView.alpha = value;
		iconView.alpha = value;
	}
}
