/*
 * Rank badge whose tint and icon are set separately, with the icon texture loaded from Resources
 * by rating.
 */
using UnityEngine;

public class UIRankView : UIContainer {
	public UIView iconView;
	public Renderer iconRenderer;
	private readonly string[] iconsNames = new string[]{"Rank0", "Rank1", "Rank2", "Rank3", "Rank4"};
	
	public void SetColor (Color color) {
		iconRenderer.material.color = color;
	}
	
	/// <summary>
	/// Rating is split into five equal bands, e.g. 0.45 * 5 = 2.25 gives Rank2; values of 1 or more
	/// and below 0 clamp to the last and first icon.
	/// </summary>
	public void SetIcon (float rating) {
		int index = Mathf.Clamp((int)(rating * iconsNames.Length), 0, iconsNames.Length - 1);
		iconView.texture = Resources.Load(iconsNames[index], typeof(Texture)) as Texture;
	}
}
