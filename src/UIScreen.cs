using System;
using UnityEngine;

/// <summary>
/// A screen of the UI. Its GameObject stays active while it is hidden (its Start and Update run
/// from the scene's start, as the screens' code needs); show is its own flag, and the elements
/// under a hidden screen take no touches. Showing a screen hides the other screens of its root
/// controller, except a UIDialog, which opens over them.
/// Show: ViewWillAppear, Appear (visible, appear animation), onShowed; showed and ViewDidAppear
/// follow once the appear animation has finished. Close: Disappear, then onClosed.
/// Named views: each child named in views is active only while the screen is shown with that
/// name (Show("Spectator")); Show() hides them all.
/// </summary>
public class UIScreen : MonoBehaviour {
	public UIAnimation appearAnimation;
	public string[] views = new string[0];
	public bool isFocused;

	public event Action<UIScreen> onShowed;
	public event Action<UIScreen> onClosed;

	public bool show { get; private set; }
	public bool showed { get; private set; }

	public UIController rootControler {
		get {
			UIController root = null;
			for (Transform t = transform; t != null; t = t.parent) {
				UIController controller = t.GetComponent<UIController>();
				if (controller != null)
					root = controller;
			}
			return root;
		}
	}

	public void Show() {
		Show(null);
	}

	public void Show(string view) {
		for (int i = 0; i < views.Length; i++)
			transform.Find(views[i]).gameObject.SetActive(views[i] == view);
		if (show)
			return;
		ViewWillAppear();
		if (!(this is UIDialog) && rootControler != null)
			rootControler.HideScreens(this);
		Appear();
		if (onShowed != null)
			onShowed(this);
	}

	public virtual void Close() {
		Disappear();
		if (onClosed != null)
			onClosed(this);
	}

	public virtual void Appear() {
		show = true;
		showed = false;
		isFocused = false;
		if (appearAnimation != null) {
			appearAnimation.onFinished -= OnAppearAnimationFinished;
			appearAnimation.onFinished += OnAppearAnimationFinished;
			appearAnimation.Play();
		} else {
			Appeared();
		}
	}

	public virtual void Disappear() {
		show = false;
		showed = false;
		isFocused = false;
	}

	public virtual void ViewWillAppear() {
	}

	public virtual void ViewDidAppear() {
	}

	private void OnAppearAnimationFinished(UIAnimation animation) {
		animation.onFinished -= OnAppearAnimationFinished;
		if (show)
			Appeared();
	}

	private void Appeared() {
		showed = true;
		ViewDidAppear();
	}
}
