/*
 * Plays appear or disappear animations on request. The visible flag makes repeated calls do
 * nothing, and nothing plays while show is false.
 */
using UnityEngine;

public class UIAnimatedLayer : UILayer {

	public UIAnimation appearAnimation;
	public UIAnimation disappearAnimation;

	private bool visible;

	public void Appear() {
		if (show && !visible) {
			visible = true;
			appearAnimation.Play();
		}
	}

	public void Disappear() {
		if (show && visible) {
			visible = false;
			disappearAnimation.Play();
		}
	}
}
