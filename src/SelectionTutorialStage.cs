/*
 * Tutorial step that points at the first Unit among the player faction's elements and completes
 * when a selected group includes that unit. Completing hides the message and the pointer and
 * unsubscribes from selection events.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectionTutorialStage : TutorialStage 
{
	Unit selectedUnit;
	
	public override void Init()
	{
		tutorial.messenger.ShowMessage(description);

		selectedUnit = GetUnit();

		tutorial.pointer.Select(selectedUnit);

		tutorial.playerController.unitSelection.onGroupSelected += OnGroupSelected;
	}
	
	public override void Complete()
	{
		tutorial.messenger.HideMessage();
		tutorial.playerController.unitSelection.onGroupSelected -= OnGroupSelected;
		tutorial.pointer.Hide();
		
		base.Complete();
	}
	
	void OnGroupSelected (UnitSelection selection, List<Unit> units)
	{
		// Any group that contains the unit counts, so selecting it together with other units also
		// completes the stage.
		if(units.Contains(selectedUnit))
		{
			Complete();
		}
	}
	
	Unit GetUnit ()
	{
		// Non-unit elements are skipped. If the faction has no units, null is returned and passed
		// to the pointer.
		for (int i = 0; i < tutorial.playerController.faction.elements.Count; i++) 
		{
			Unit unit = tutorial.playerController.faction.elements[i] as Unit;
			if(unit != null) 
			{
				return unit;
			}
		}
		return null;
	}
}
