/*
 * Hands out avoidance priorities, counting requests per object name so objects that share a name
 * get staggered values.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovementManager : MonoBehaviour
{
	private static MovementManager managerReference;
	private Dictionary<string, int> movementsMap = new Dictionary<string, int>();

	public static MovementManager Find()
	{
		if (managerReference == null)
			managerReference = FindObjectOfType<MovementManager>();

		return managerReference;
	}

	public int GetAvoidancePriority(NavMeshMovement movement)
	{
		if (movementsMap.ContainsKey(movement.name))
		{
			movementsMap[movement.name]++;
		}
		else
		{
			movementsMap.Add(movement.name, 1);
		}

		// Example: with moving priority 10 and range 50, the third request for a name gives 13,
		// and the fiftieth wraps back to 10.
		return movement.movingAvoidancePriority + movementsMap[movement.name]%movement.avoidancePriorityRange;
	} 
}
