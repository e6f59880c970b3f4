using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A root controller that remembers the screens it showed, so that Back() shows again the screen
/// shown before the current one (e.g. the HUD after a waiting screen).
/// </summary>
public class UIStatesController : UIController {
	private List<UIScreen> states = new List<UIScreen>();

	internal override void HideScreens(UIScreen screen) {
		base.HideScreens(screen);
		states.Remove(screen);
		states.Add(screen);
	}

	public void Back() {
		if (states.Count < 2)
			return;
		states.RemoveAt(states.Count - 1);
		states[states.Count - 1].Show();
	}
}
