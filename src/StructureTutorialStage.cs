/*
 * Tutorial step that guides the player to build a factory. It points at the start point's optimal
 * strategic platform. When a Factory is added, it hides the pointer and waits for that factory's
 * construction to finish before it completes. Other structures built on the pointed platform move
 * the pointer to a newly chosen platform.
 */
using UnityEngine;

public class StructureTutorialStage : TutorialStage 
{
	Platform selectedPlatform;

	public int structureIndex;
	
	public override void Init()
	{
		tutorial.playerController.faction.onElementAdded += OnElementAdded;
		
		tutorial.messenger.ShowMessage(description);

		selectedPlatform = tutorial.playerStartPoint.GetOptimalStrategicPlatform();
		if(selectedPlatform != null) 
		{
			tutorial.pointer.Select(selectedPlatform);
		}
	}
	
	public override void Complete()
	{
		// Unsubscribing here stops later elements from reaching OnElementAdded after the stage is
		// done.
		tutorial.playerController.faction.onElementAdded -= OnElementAdded;
		// Other factories placed meanwhile must not complete the stage again.
		foreach (Target element in tutorial.playerController.faction.elements)
			if (element as Factory != null)
				((Structure)element).onConstructionCompleted -= OnStructureConstructionCompleted;
		
		tutorial.messenger.HideMessage();
		
		base.Complete();
	}
	
	void OnElementAdded (Faction faction, Target element)
	{
		Structure structure = element as Structure;
		if(structure != null) 
		{
			if(structure as Factory != null)
			{
				structure.onConstructionCompleted += OnStructureConstructionCompleted;

				tutorial.pointer.Hide();
			}
			else
			{
				// A new platform is chosen only when the pointed platform now holds a structure. A
				// structure built elsewhere leaves the pointer where it is.
				if(selectedPlatform != null && selectedPlatform.structure != null)
				{
					selectedPlatform = tutorial.playerStartPoint.GetOptimalStrategicPlatform();
					if(selectedPlatform != null) 
					{
						tutorial.pointer.Select(selectedPlatform);
					}
				}
			}
		}
	}

	void OnStructureConstructionCompleted (Structure structure)
	{
		// The handler is removed from the factory that finished before Complete detaches the other
		// factories.
		structure.onConstructionCompleted -= OnStructureConstructionCompleted;
		
		Complete();
	}
}
