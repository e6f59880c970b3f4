using UnityEngine;

/// <summary>
/// What a button shows. SetParams takes a caption (string), a caption colour (Color) or a count
/// (int); icon is a texture made on first use, shown by iconView, for the game to render into.
/// </summary>
public class UIButtonView : MonoBehaviour {
	public UIText label;
	public UIText countLabel;
	public UIView iconView;
	public int iconSize = 128;

	private RenderTexture renderTexture;

	public RenderTexture icon {
		get {
			if (renderTexture == null) {
				renderTexture = new RenderTexture(iconSize, iconSize, 16);
				iconView.texture = renderTexture;
			}
			return renderTexture;
		}
	}

	public virtual void SetParams(params object[] args) {
		foreach (object arg in args) {
			if (arg is string)
				label.text = (string)arg;
			else if (arg is Color)
				label.color = (Color)arg;
			else if (arg is int)
				countLabel.text = arg.ToString();
		}
	}
}
