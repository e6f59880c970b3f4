/*
 * Fills a fixed set of faction rows from a faction list and then shows the screen. The done button
 * raises an event carrying this screen.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class StatisticsScreen : UIScreen {
	
	public UIButton buttonDone;
	public UIFactionField[] factionsFields;

	public event Action<StatisticsScreen> onDoneButtonClicked;

	void Start() {
		buttonDone.onClicked += delegate (UIButton obj) {
			if (onDoneButtonClicked != null) {
				onDoneButtonClicked(this);
			}
		};
	}
	private const string PLAYER = "Player";
	private const string AI_BOT = "Enemy";
	public void Show(List<Faction> factions) {
		// Rows pair with factions by index: with 4 fields and 2 factions, rows 2 and 3 are hidden,
		// and factions past the last field are not shown.
		for (int i = 0; i < factionsFields.Length; i++) {
			UIFactionField field = factionsFields[i];
			if (i < factions.Count) {
				Faction faction = factions[i];
				field.hidden = false;
				field.SetTitle(faction.player?PLAYER:AI_BOT, faction.color);
				field.SetValues(faction.statistics.minerals, faction.statistics.structures, faction.statistics.units, faction.statistics.lost);
			}else {
				field.hidden = true;
			}
		}

		Show();
	}
}
