/*
 * Hides or shows the crystal by toggling the show flag.
 */
using UnityEngine;

public class HarvesterCrystal : AObject {
	public void Show() {
		show = true;
	}

	public void Hide() {
		show = false;
	}
}
