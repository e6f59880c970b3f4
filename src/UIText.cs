/*
 * A UIElement holding a label's text and colour; UITextRenderer measures this text as its length
 * times characterWidth.
 */
using UnityEngine;

public class UIText : UIElement {
	public string text = "";
	public Color color = Color.white;
}
