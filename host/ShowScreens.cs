using System.Text;
using UnityEngine;

/// <summary>
/// The `show` part for the UI: each visible screen (a dialog too), then one line for each of its
/// visible buttons and tabs (path from the screen, the texts on it, disabled, selected), texts
/// and views that show a texture.
///   screen CustomGameScreen
///     tab CustomGameScreen/modsTabs[0] "PvE" selected
///     view CustomGameScreen/mapView Map2
/// </summary>
public static class ShowScreens {
	public static void Print(StringBuilder text) {
		foreach (GameObject go in EngineLoop.objects)
			if (go.transform.parent == null)
				PrintScreens(go.transform, text);
	}

	private static void PrintScreens(Transform t, StringBuilder text) {
		if (!t.gameObject.activeInHierarchy)
			return;
		UIScreen screen = t.GetComponent<UIScreen>();
		if (screen != null) {
			// what lies under a hidden screen is hidden too
			if (!screen.show)
				return;
			text.Append(screen is UIDialog ? "dialog " : "screen ").Append(t.name).Append('\n');
			PrintElements(t, t.name, text);
		}
		for (int i = 0; i < t.childCount; i++)
			PrintScreens(t.GetChild(i), text);
	}

	private static void PrintElements(Transform parent, string path, StringBuilder text) {
		for (int i = 0; i < parent.childCount; i++) {
			Transform t = parent.GetChild(i);
			if (!t.gameObject.activeInHierarchy || t.GetComponent<UIScreen>() != null)
				continue;
			string elementPath = path + "/" + t.name;
			UIButton button = t.GetComponent<UIButton>();
			UITabButton tab = t.GetComponent<UITabButton>();
			if (button != null || tab != null) {
				text.Append(button != null ? "  button " : "  tab ").Append(elementPath);
				foreach (UIText label in t.GetComponentsInChildren<UIText>())
					if (label.text.Length > 0 && label.alpha > 0f)
						text.Append(" \"").Append(label.text).Append('"');
				if (button != null ? button.disable : tab.disable)
					text.Append(" disabled");
				if (tab != null && tab.selected)
					text.Append(" selected");
				text.Append('\n');
				continue;
			}
			UIText uiText = t.GetComponent<UIText>();
			// a text faded out is not seen
			if (uiText != null && uiText.text.Length > 0 && uiText.alpha > 0f)
				text.Append("  text ").Append(elementPath).Append(" \"").Append(uiText.text).Append("\"\n");
			UIView view = t.GetComponent<UIView>();
			if (view != null && view.texture != null && view.texture.name.Length > 0)
				text.Append("  view ").Append(elementPath).Append(' ').Append(view.texture.name).Append('\n');
			PrintElements(t, elementPath, text);
		}
	}
}
