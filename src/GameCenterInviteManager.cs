/*
 * Lets an invite interrupt single-player play. After a level loads and the player is
 * authenticated, it waits for the scenario. For any scenario that is not a MultiplayerScenario, it
 * turns invite processing on until that scenario quits. An auto-accepted invite is parked in
 * GameCenterServices and the scenario is quit, which turns processing off. The parked invite is
 * queued again the next time processing is enabled.
 */
using UnityEngine;

public class GameCenterInviteManager : MonoBehaviour
{
	public GameCenterServices gameCenterServices;

	private Scenario scenario;

	private void OnLevelWasLoaded(int id)
	{
		if (gameCenterServices.isAuthenticated)
		{
			var scenarioLoader = ScenarioLoader.Find();

			if (scenarioLoader != null)
			{
				scenarioLoader.onScenarioLoaded += OnScenarioLoaded;
			}
		}
	}

	private void OnScenarioLoaded(ScenarioLoader scenarioLoader, Scenario scenario)
	{
		scenarioLoader.onScenarioLoaded -= OnScenarioLoaded;

		if (scenario as MultiplayerScenario == null)
		{
			gameCenterServices.onInviteReceived += OnGameCenterInviteReceived;
			gameCenterServices.SetInviteProcessing(true);
			
			scenario.onScenarioQuit += OnScenarioQuit;
			this.scenario = scenario;
		}
	}

	private void OnScenarioQuit(Scenario scenario)
	{
		scenario.onScenarioQuit -= OnScenarioQuit;

		gameCenterServices.SetInviteProcessing(false);
		gameCenterServices.onInviteReceived -= OnGameCenterInviteReceived;
		this.scenario = null;
	}

	private void OnGameCenterInviteReceived(MultiplayerServicesAdapter adapter, MultiplayerServicesAdapter.Invite invite)
	{
		if (invite.autoAccept)
		{
			gameCenterServices.HoldInvite(invite);
			scenario.Quit();
		}
	}
}
