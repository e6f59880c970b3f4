/*
 * Plays the notification sound and passes the text to its UITaskMessage; Find locates the instance
 * in the scene.
 */
using UnityEngine;

public class UITutorialMessenger : UIContainer {
	
	public UITaskMessage message;

	private SoundManager soundManager;

	public static UITutorialMessenger Find () {
		return FindObjectOfType<UITutorialMessenger>();
	}
	private void Start () {
		soundManager = SoundManager.Find();
	}
	public void ShowMessage (string text) {
		soundManager.PlaySound(SoundManager.Sound.Notification);
		message.Show(text);
	}
	public void HideMessage () {
		message.Hide();
	}
}
