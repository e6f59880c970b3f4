using UnityEngine;

/// <summary>
/// Renders unit and structure icons into textures for the UI. Here it renders nothing.
/// </summary>
public class UnitRenderer : MonoBehaviour {
	private static UnitRenderer rendererReference;

	public static UnitRenderer Find() {
		if (rendererReference == null) {
			rendererReference = FindObjectOfType<UnitRenderer>();
		}

		return rendererReference;
	}

	public void SetColorScheme(int colorSchemeId) {
	}

	public void RenderUnit(int platformIndex, int weaponIndex, RenderTexture icon) {
	}

	public void RenderStructure(string name, RenderTexture icon) {
	}
}
