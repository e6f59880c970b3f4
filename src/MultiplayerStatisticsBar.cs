/*
 * Statistics panel showing match and victory counts plus per-match averages taken from a flat
 * array of four ints per match.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerStatisticsBar : UIContainer {
	public UIParamField matchesField;
	public UIParamField victoriesField;
	public UIParamField resourcesField;
	public UIParamField structuresField;
	public UIParamField unitsField;
	public UIParamField lossesField;
	
	/// <summary>
	/// data holds groups of resources, structures, units and losses. Averages use integer division,
	/// e.g. {10,2,5,1, 20,3,6,2} gives 15, 2, 5 and 1. Values past the last full group of four are
	/// ignored, and null or fewer than four values show zeros.
	/// </summary>
	public void SetData (int matches, int victories, int[] data) {
		matchesField.value = matches.ToString();
		victoriesField.value = victories.ToString();
		if(data != null && data.Length >= 4) {
			int count = data.Length / 4;
			int resources = 0;
			int structures = 0;
			int units = 0;
			int losses = 0;
			for(int i = 0; i < count; i++) {
				resources += data[i * 4];
				structures += data[i * 4 + 1];
				units += data[i * 4 + 2];
				losses += data[i * 4 + 3];
			}
			resourcesField.value = (resources / count).ToString();
			structuresField.value = (structures / count).ToString();
			unitsField.value = (units / count).ToString();
			lossesField.value = (losses / count).ToString();
		} else {
			resourcesField.value = 0.ToString();
			structuresField.value = 0.ToString();
			unitsField.value = 0.ToString();
			lossesField.value = 0.ToString();
		}
	}
}
