/*
 * Base component for a game mode that holds the faction list and raises events when the scenario
 * starts, pauses, completes, aborts or quits. Subclasses override the virtual steps. Complete and
 * Abort both set completed, and Complete also records the game count and whether the player's
 * faction won before it notifies listeners.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Scenario : MonoBehaviour
{
	public enum Construction
	{
		Refinery,
		Factory,
		Depot,
		Armory,
		TracksLab,
		CannonLab,
		Turret,
		Airport,
		MechLab,
		RocketLab,
		LaserLab
	}

	public Faction[] factionPrefabs;

	/// <summary>
	/// Caches the first Scenario found in the scene, so later calls to Find skip the scene search.
	/// </summary>
	static Scenario scenarioReference;
	
	public event Action<Scenario, Faction> onScenarioCompleted;
	public event Action<Scenario> onScenarioStarted;
	public event Action<Scenario, bool> onScenarioPaused;
	public event Action<Scenario, string> onScenarioAborted;
	public event Action<Scenario> onScenarioQuit;

	public List<Faction> factions{get; protected set;}
	public bool completed{get; protected set;}

	/// <summary>
	/// Subclasses can override this to return false.
	/// </summary>
	public virtual bool pauseable
	{
		get{return true;}
	}

	/// <summary>
	/// Looked up again through PlayerContoller.Find on every access.
	/// </summary>
	public PlayerContoller playerController
	{
		get{return PlayerContoller.Find();}
	}

	public static Scenario Find()
	{
		if(scenarioReference == null) scenarioReference = FindObjectOfType<Scenario>();
		return scenarioReference;
	}
	
	public Scenario Instantiate()
	{
		// The name is copied back because Unity gives clones a "(Clone)" suffix.
		Scenario scenario = Instantiate(this) as Scenario;
		scenario.name = name;

		return scenario;
	}

	public virtual void Surrender(Faction faction){}

	public virtual void Complete(Faction winner)
	{
		completed = true;

		Player.gamesPlayed++;
		// Stores true only when the winner is the local player's faction, so a win by any other
		// faction is stored as false.
		Player.lastGameResult = (winner == playerController.faction);

		if(onScenarioCompleted != null) onScenarioCompleted(this, winner);
	}
	
	public virtual void Abort(string message)
	{
		completed = true;
		
		if(onScenarioAborted != null) onScenarioAborted(this, message);
	}

	public virtual void StartScenario()
	{
		if(onScenarioStarted != null) onScenarioStarted(this);
	}

	public virtual void Pause(bool value)
	{
		if(onScenarioPaused != null) onScenarioPaused(this, value);
	}

	public virtual void Quit()
	{
		if(onScenarioQuit != null) onScenarioQuit(this);
	}

	public int GetFactionIndex(Faction faction)
	{
		// Returns -1 for a faction that is not in the list.
		return factions.IndexOf(faction);
	}

	public Faction GetFactionByIndex(int index)
	{
		// Out-of-range indices, including ones received from other code, yield null instead of
		// throwing.
		if(factions == null || index < 0 || index >= factions.Count) return null;
		return factions[index];
	}

	#region DEBUG_METHODS
	[ContextMenu("Randomly Complete Scenario")]
	protected void RandomlyCompleteScenario()
	{
		// The integer Random.Range excludes its upper bound, so each index from 0 to Count-1 can
		// be picked as the winner.
		Complete(factions[UnityEngine.Random.Range(0, factions.Count)]);
	}

	[ContextMenu("Complete Scenario")]
	protected void CompleteScenario()
	{
		Complete(playerController.faction);
	}
	#endregion
}
