using UnityEngine;

/// <summary>
/// An image: a texture drawn in a colour.
/// </summary>
public class UIView : UIElement {
	public Texture texture;
	public Color color = Color.white;
}
