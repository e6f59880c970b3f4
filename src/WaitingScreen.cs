/*
 * A waiting screen with a message, an indicator animation and an optional cancel layer.
 * ShowWithCallback runs its callback at once if the screen is already shown; otherwise it stores
 * the callback until the appear animation finishes. Close steps the root states controller back
 * before closing the screen itself.
 */
using UnityEngine;

using System;

public class WaitingScreen : UIScreen {

	public UIIndicatorAnimation indicatorAnimation;
	public UIText textLabel;
	public Transform textRootElement;
	public MeshEditor backgroundEditor;
	public UITextRenderer textRenderer;
	public UIButton cancelButton;

	public UIAnimatedLayer animatedLayer;

	public float borderRate = 2;
	public float minBackgroundWidth = 500;

	public event Action<WaitingScreen> onCancelClicked;

	private bool isCancelable;
	private Action appearedCallback;

	void Start() {
		cancelButton.onClicked += delegate (UIButton obj) {
			if (onCancelClicked != null) {
				onCancelClicked(this);
			}
		};
		if (appearAnimation != null) {
			appearAnimation.onFinished += OnAppearAnimationFinished;
		}
	}

	private void OnAppearAnimationFinished(UIAnimation animation) {
		if (appearedCallback != null) {
			var action = appearedCallback;
			// The callback is cleared before it is invoked, so it runs only once even if the
			// animation finishes again.
			appearedCallback = null;
			action();
		}
	}

	public void ShowWithCallback(Action callback, string text, bool cancelable, bool animated = true) {
		if (show) {
			callback();
		}else {
			appearedCallback = callback;
		}
		Show(text, cancelable, animated);
	}

	public void Show(string text, bool cancelable, bool animated = true) {
		SetMessage(text);
		SetCancelable(cancelable, animated);
		Show();
	}

	public override void Close() {
		var controller = rootControler as UIStatesController;
		if (controller != null) {
			controller.Back();
		}
		base.Close();
	}

	public override void Appear() {
		base.Appear();
		// The cancel layer appears only for cancelable screens, but Disappear always hides it.
		if (isCancelable) {
			animatedLayer.Appear();
		}
	}

	public override void Disappear () {
		base.Disappear();
		animatedLayer.Disappear();
	}

	private void SetAnimate(bool value) {
		if (value) {
			if (!indicatorAnimation.isPlaying) {
				indicatorAnimation.Reset();
				indicatorAnimation.Play();
			}
		}else if (indicatorAnimation.isPlaying) {
			indicatorAnimation.Reset();
			indicatorAnimation.Stop();
		}
	}
	
	public void SetCancelable(bool value, bool animated = true) {
		isCancelable = value;
		// The animated argument only starts or stops the indicator; it does not affect the cancel
		// layer's animation.
		SetAnimate(animated);
		if (value) {
			animatedLayer.Appear();
		}else {
			animatedLayer.Disappear();
		}
	}

	public void SetMessage(string text) {
		textLabel.text = text;
		var width = textRenderer.textWidth;
		// The text root shifts right by half the rendered width, so a width of 300 moves it 150.
		// With the default rate 2 and minimum 500, a width of 300 gives a background of 600, and a
		// width of 200 gives 400, so the 500 minimum applies.
		textRootElement.localPosition = Vector3.right * Mathf.RoundToInt(width/2.0f);
		var size = backgroundEditor.size;
		size.x = Mathf.Max(minBackgroundWidth, width * borderRate);
		backgroundEditor.size = size;
	}
	void Update() {
	}
}
