using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A part a unit is built from (platform or weapon). A unit's price, build time, supply, speed and
/// health are the sums over its parts.
/// </summary>
public class UnitComponent : AObject {
	public int componentIndex;
	public int price;
	public float constructionTime;
	public float supply;
	public float speed;
	public float health;
	public List<Structure> requiredStructrures;
	public UnitComponentExplosionEffect explosionEffect;

	public Target owner { get; set; }

	/// <summary>
	/// Makes a copy of this prefab as a child of the target that carries it.
	/// </summary>
	public T Instantiate<T>(Target owner) where T : UnitComponent {
		T component = (T)Instantiate(this, owner.goTransform);
		component.owner = owner;

		return component;
	}

	public Movement GetUnitMovement() {
		return owner.GetComponent<Movement>();
	}
}
