using System.Collections.Generic;
using UnityEngine;
using Phase = AIData.Opening.Phase;
using B = TechnologyModule.Buildings;

/// <summary>
/// The computer opponents: one AIController prefab per difficulty tab of the custom game screen
/// (index = CustomScenario.difficulty: Easy, Normal, Hard). Easy acts a few times a second, is
/// cautious (its squads fall back sooner) and pays a tax on its income; Hard acts up to twenty
/// times a second, bold and untaxed. Each module that can't pay for what it wants sets aside up to
/// reserveIncome x its intensity a turn.
/// </summary>
public static class AiPrefabs {
	public static AIController[] Make() {
		return new AIController[] {
			Controller("EasyAI", 2, 4, 0.7f, 1f, 0.3f),
			Controller("NormalAI", 5, 10, 0.4f, 0.7f, 0.1f),
			Controller("HardAI", 10, 20, 0.1f, 0.4f, 0f),
		};
	}

	private static AIController Controller(string name, int minAPS, int maxAPS, float minCaution, float maxCaution, float incomeTax) {
		AIController controller = global::Make.Prefab<AIController>(name);
		GameObject go = controller.gameObject;
		controller.minAPS = minAPS;
		controller.maxAPS = maxAPS;
		controller.minCaution = minCaution;
		controller.maxCaution = maxCaution;
		controller.incomeTax = incomeTax;

		controller.data = go.AddComponent<AIData>();
		controller.data.openings = new List<AIData.Opening> {
			Opening("Tanks", B.TracksLab),
			Opening("Cannons", B.CannonLab),
			Opening("Air", B.Airport),
		};

		MilitaryModule military = go.AddComponent<MilitaryModule>();
		military.reservedResourcesCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		military.reserveIncome = 5;
		controller.militaryModule = military;

		EconomicModule economic = go.AddComponent<EconomicModule>();
		economic.reservedResourcesCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		economic.reserveIncome = 5;
		controller.economicModule = economic;

		TechnologyModule technology = go.AddComponent<TechnologyModule>();
		technology.reservedResourcesCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		technology.reserveIncome = 5;
		controller.technologyModule = technology;

		controller.tacticModule = go.AddComponent<TacticalModule>();
		return controller;
	}

	/// <summary>
	/// The opening expands, builds an armory and researches its technology (a lab, or the airport;
	/// only the technology module builds it before it is owned, so the first phase can wait for it),
	/// gathers an army and attacks until the attack fails; then the controller steers its modules.
	/// </summary>
	private static AIData.Opening Opening(string name, B research) {
		return new AIData.Opening {
			name = name,
			interuptCondition = AIData.Opening.InteruptCondition.MilitaryLose,
			structures = new List<B> { B.Armory, research },
			phases = new List<Phase> {
				MakePhase("Expand", 1f, 1f, 0.5f, 0.5f, TacticalModule.Mode.Passive, Phase.Condition.Structure, (int)research),
				MakePhase("Army", 0.5f, 0.5f, 1f, 0.75f, TacticalModule.Mode.Passive, Phase.Condition.UnitsCount, 4),
				MakePhase("Attack", 0.5f, 0.5f, 1f, 1f, TacticalModule.Mode.Aggressive, Phase.Condition.AttackFailed, 2),
			},
		};
	}

	private static Phase MakePhase(string name, float economic, float technology, float military, float tactical,
		TacticalModule.Mode mode, Phase.Condition condition, int param) {
		return new Phase {
			name = name,
			economic = economic,
			technology = technology,
			military = military,
			tactical = tactical,
			tacticalMode = mode,
			endingCondition = condition,
			conditionParam = param,
		};
	}
}
