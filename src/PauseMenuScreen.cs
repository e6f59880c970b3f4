/*
 * Turns clicks on the three assigned buttons into screen-level resume, sound and quit events, each
 * passing this screen to its listeners. While the screen is shown, releasing Escape also raises
 * the resume event. SetSoundMode only changes the sound button's text.
 */
using UnityEngine;

using System;

public class PauseMenuScreen : UIScreen {

	public UIButton resumeButton;
	private const string SOUND_OFF = "Sound Off";
	private const string SOUND_ON = "Sound On";
	public UIButton soundButton;
	public UIButton quitButton;

	public event Action<PauseMenuScreen> onResumeClicked;
	public event Action<PauseMenuScreen> onSoundClicked;
	public event Action<PauseMenuScreen> onQuitClicked;

	void Start() {
		resumeButton.onClicked += delegate (UIButton obj) {
			if (onResumeClicked != null) {
				onResumeClicked(this);
			}
		};
		soundButton.onClicked += delegate (UIButton obj) {
			if (onSoundClicked != null) {
				onSoundClicked(this);
			}
		};
		quitButton.onClicked += delegate (UIButton obj) {
			if (onQuitClicked != null) {
				onQuitClicked(this);
			}
		};
		
	}

	public void SetSoundMode(bool value) {
		soundButton.view.SetParams(value?SOUND_OFF:SOUND_ON);
	}

	/// <summary>
	/// Escape must be pressed while the screen is shown to set isFocused. A key-up on its own, such
	/// as one left over from a press made before showing, does not resume.
	/// </summary>
	void Update() {
		if (showed) {
			if (Input.GetKeyDown(KeyCode.Escape)) {
				isFocused = true;
			}
			if (isFocused && Input.GetKeyUp(KeyCode.Escape)) {
				isFocused = false;
				if (onResumeClicked != null) {
					onResumeClicked(this);
				}
			}
		}
	}
}
