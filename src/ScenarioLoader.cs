/*
 * On Start, clones the scenario prefab at the index stored in PlayerPrefs and announces the clone
 * through onScenarioLoaded.
 */
using UnityEngine;
using System;

public class ScenarioLoader : MonoBehaviour
{
	public const int CUSTOM_GAME = 0;
	public const int DOMINATION_GAME = 1;
	public const int MULTIPLAYER_GAME = 2;

	const string ID_KEY = "scenario.id";

	public Scenario[] scenarios;
	
	public event Action<ScenarioLoader, Scenario> onScenarioLoaded;

	public static int id
	{
		get
		{
			// Returns CUSTOM_GAME (0) when no id has been saved, and Start uses the value directly
			// as an index into scenarios.
			return PlayerPrefs.GetInt(ID_KEY, CUSTOM_GAME);
		}
		set
		{
			PlayerPrefs.SetInt(ID_KEY, value);
		}
	}
	
	public static ScenarioLoader Find()
	{
		return FindObjectOfType<ScenarioLoader>();
	}
	
	void Start()
	{
		Scenario scenario = scenarios[id].Instantiate();
		if(onScenarioLoaded != null) onScenarioLoaded(this, scenario);
	}
}
