/*
 * Tutorial step that points at a control point until the player's faction owns it. It completes at
 * once if the player already owns the point, and completing hides the message and the pointer.
 */
using UnityEngine;

public class CaptureTutorialStage : TutorialStage 
{
	public ControlPoint controlPoint;
	
	public override void Init()
	{
		if(tutorial.playerController.faction != controlPoint.faction)
		{
			tutorial.messenger.ShowMessage(description);

			tutorial.pointer.Select(controlPoint.position, 0.5f);
			
			controlPoint.onFactionSet += OnControlPointFactionSet;
		}
		else Complete();
	}
	
	void OnControlPointFactionSet (ControlPoint controlPoint, Faction faction)
	{
		if(tutorial.playerController.faction == faction)
		{
			// The handler unsubscribes only on the player's capture, so captures by other factions
			// leave the stage waiting.
			controlPoint.onFactionSet -= OnControlPointFactionSet;
			Complete();
		}
	}
	
	public override void Complete()
	{
		tutorial.messenger.HideMessage();
		
		tutorial.pointer.Hide();
		
		base.Complete();
	}
}
