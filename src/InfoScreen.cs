/*
 * Message dialog: ShowWithMessage sets the label before showing it, and the close button closes
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoScreen : UIScreen {
	public UIButton closeButton;
	public UIText textLabel;
	
	private void Start () {
		closeButton.onClicked += (a) => {
			Close();
		};
	}
	
	public void ShowWithMessage (string text) {
		textLabel.text = text;
		Show();
	}
}
