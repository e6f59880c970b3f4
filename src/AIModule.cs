/*
 * Base for the AI modules: the controller calls Init once, gives turns through UpdateModule, and
 * steers modules through intensity, effectivity and Release.
 */
using UnityEngine;

public class AIModule : MonoBehaviour {

	public float intensity;

	public AIController controller { get; private set; }

	public AIData data {
		get { return controller.data; }
	}

	public Faction faction {
		get { return controller.faction; }
	}

	public virtual void Init(AIController controller) {
		this.controller = controller;
	}

	/// <summary>
	/// Returning true passes the turn to the next module.
	/// </summary>
	public virtual bool UpdateModule() {
		return true;
	}

	public void SetItensity(float value) {
		intensity = value;
	}

	public virtual void OnCountrolPointFactionUpdated(ControlPoint controlPoint) {

	}

	public virtual float GetEffectivity() {
		return 0;
	}

	public virtual float GetEconomicRequirement() {
		return 0;
	}

	public virtual void Release() {
		
	}
}
