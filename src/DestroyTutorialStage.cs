/*
 * Tutorial step that marks the first structure in the player faction's targets list and completes
 * when that structure is destroyed. If there is no structure it completes immediately, and
 * completing hides the pointer and the message.
 */
using UnityEngine;

public class DestroyTutorialStage : TutorialStage 
{
	Target enemyBase;

	public Color pointerColor = Color.red;

	public override void Init()
	{
		enemyBase = GetEnemyBase();
		
		if(enemyBase != null)
		{
			tutorial.messenger.ShowMessage(description);

			enemyBase.onDestroyed += OnEnemyBaseDestroyed;

			tutorial.pointer.Select(enemyBase, pointerColor);
		}
		else Complete();
	}
	
	public override void Complete()
	{
		tutorial.pointer.Hide();
		
		tutorial.messenger.HideMessage();
		
		base.Complete();
	}
	
	void OnEnemyBaseDestroyed (Target target)
	{
		// Unsubscribing here stops a later destroy event on the same target from calling Complete
		// a second time.
		target.onDestroyed -= OnEnemyBaseDestroyed;
		Complete();
	}
	
	Target GetEnemyBase()
	{
		// Scans the targets in list order and skips any entry that is not a Structure, returning
		// null when none is found.
		for (int i = 0; i < tutorial.playerController.faction.targets.Count; i++) 
		{
			Structure structure = tutorial.playerController.faction.targets[i] as Structure;
			if(structure != null) 
			{
				return structure;
			}
		}
		return null;
	}
}
