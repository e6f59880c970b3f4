using UnityEngine;

/// <summary>
/// Draws the UIText beside it; textWidth is the width of that text, characterWidth per character.
/// </summary>
public class UITextRenderer : MonoBehaviour {
	public float characterWidth = 20f;

	public float textWidth {
		get { return GetComponent<UIText>().text.Length * characterWidth; }
	}
}
