/*
 * Runs the tutorial match: Start unpauses the game, creates the player faction and one other
 * faction on the map's first start points, and then plays the TutorialStage list one at a time.
 * Each stage is removed when it reports completion and the next begins after NEXT_STAGE_DELAY
 * seconds; once the list is empty, the player is declared the winner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial : Scenario
{
	private const float NEXT_STAGE_DELAY = 2.0f;
	private const int START_RESOURCES = 150;
	private const int REFINERY_INDEX = 0;

	public UITutorialMessenger messenger { get; private set; }

	public AITutorialController enemyController;

	public List<TutorialStage> stages;

	public int[] unavailableStructures;

	public TutorialPointer pointer;

	public ControlPoint playerStartPoint { get; private set; }

	void Start()
	{
		Game.SetPause(false);

		factions = new List<Faction>();
		messenger = UITutorialMessenger.Find();

		Map map = Map.Find();
		if (map != null) {
			InitPlayers(map);

			foreach (ControlPoint controlPoint in map.controlPoints) {
				controlPoint.Init(this, true);
			}

			StartScenario();
		}
	}

	public override void Quit()
	{
		LoadingScreen loadingScreen = UIController.Find<LoadingScreen>();
		if (loadingScreen != null) {
			// The screen change waits for the loading screen's appear animation to finish.
			loadingScreen.appearAnimation.onFinished += (UIAnimation a) => { Game.LoadDominationScreen(); };
			loadingScreen.Show();
		}
		else {
			Game.LoadDominationScreen();
		}
	}

	public override void Complete(Faction winner)
	{
		if (winner == playerController.faction) {
			// Only a player win records the tutorial as done; a surrender ends it with no winner.
			DominationScenario.CompleteTutorial();
		}

		base.Complete(winner);
	}

	public override void Surrender(Faction faction)
	{
		if (faction.player) {
			Complete(null);
		}
	}

	private void InitPlayers(Map map)
	{
		Faction faction = factionPrefabs[Player.faction].Instantiate();
		faction.player = true;
		faction.ally = true;
		faction.SetResources(START_RESOURCES);
		factions.Add(faction);

		// Random.Range on ints excludes its upper bound, so the offset is 1 to Length - 2; with
		// four prefabs and player faction 0, the enemy uses prefab 1 or 2, never the player's own.
		Faction enemyFaction = factionPrefabs[(Player.faction + UnityEngine.Random.Range(1, factionPrefabs.Length - 1)) % factionPrefabs.Length].Instantiate();
		factions.Add(enemyFaction);

		for (int index = 0; index < factions.Count; index++) {
			Faction f = factions[index];
			// The order of the faction list picks the start point, so the player always gets
			// startPoints[0].
			ControlPoint point = map.startConfiguration.startPoints[index];

			f.constructor.SetUnavailableStructures(unavailableStructures);
			f.Init(point);

			foreach (Faction otherFaction in factions) {
				if (otherFaction != f) {
					f.AddEnemy(otherFaction);
				}
			}

			if (f.player) {
				playerStartPoint = point;
				playerController.Init(this, point, f);
				InitPlayerUI();
				InitStartConditions(f, point);
			}
			else {
				enemyController.Init(f, point);
			}
		}
	}

	private void InitPlayerUI()
	{
		playerController.hud.disableRallyPointButton = true;
		playerController.hud.disableConstructorButton = true;
	}

	private void InitStartConditions(Faction faction, ControlPoint controlPoint)
	{
		Platform platform = controlPoint.GetOptimalResourcesPlatform();
		if (platform != null) {
			faction.constructor.ConstructStructure(platform, REFINERY_INDEX, true);
		}
	}

	public override void StartScenario()
	{
		if (stages.Count > 0) {
			// Invoke finds NextStage by name, so renaming that method stops stage progression.
			Invoke("NextStage", NEXT_STAGE_DELAY);
		}

		base.StartScenario();
	}

	private void OnStageCompleted(TutorialStage stage)
	{
		stage.onCompleted -= OnStageCompleted;
		stages.Remove(stage);

		if (stages.Count > 0) {
			Invoke("NextStage", NEXT_STAGE_DELAY);
		}
		else {
			Complete(playerController.faction);
		}
	}

	private void NextStage()
	{
		if (stages.Count > 0) {
			stages[0].onCompleted += OnStageCompleted;
			stages[0].Init();
		}
	}
}
