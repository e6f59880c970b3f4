/*
 * Tutorial step that waits for the player to build unitsCount units, enabling the constructor
 * button and showing the remaining count through description, which needs a {0} placeholder.
 */
using UnityEngine;

public class UnitsTutorialStage : TutorialStage
{
	private const string UNITS_FORMAT = "{0} units";
	private const string UNIT_FORMAT = "{0} unit";

	public int unitsCount;

	private int unitsContructed;

	public override void Init()
	{
		UpdateDescription(unitsCount);
		tutorial.playerController.faction.onElementAdded += OnElementAdded;
		tutorial.playerController.hud.disableConstructorButton = false;
	}

	public override void Complete()
	{
		tutorial.playerController.faction.onElementAdded -= OnElementAdded;
		tutorial.messenger.HideMessage();
		base.Complete();
	}

	private void OnElementAdded(Faction faction, Target element)
	{
		if (element as Unit != null) {
			unitsContructed++;
			// With unitsCount 3, the message reads 2 units, then 1 unit, and the third unit
			// completes the stage.
			if (unitsCount > unitsContructed) {
				UpdateDescription(unitsCount - unitsContructed);
			}
			else {
				Complete();
			}
		}
	}

	private void UpdateDescription(int count)
	{
		string unit = string.Format(count != 1 ? UNITS_FORMAT : UNIT_FORMAT, count);
		tutorial.messenger.ShowMessage(string.Format(description, unit));
	}
}
