using System;
using UnityEngine;

/// <summary>
/// Base of everything that belongs to a faction and can be hit: units, structures, harvesters and
/// their network mirrors. Health is kept as the hit points lost, so that the hit that takes the
/// last one leaves exactly none.
/// </summary>
public class Target : InteractiveElement {
	public enum Type {
		Ground,
		Air
	}

	/// <summary>
	/// Each armour level of the faction takes this share off every hit.
	/// </summary>
	private const float ARMOR_UPGRADE_RATE = 0.1f;

	public Type type;
	public float health = 100f;
	public int attackPriority;

	private float lostHitPoints;
	private bool destroyed;

	public Faction faction { get; private set; }
	public byte id { get; set; }

	public float heathRate { get { return 1f - lostHitPoints / health; } }
	public float hitPoints { get { return health - lostHitPoints; } }
	public bool alive { get { return !destroyed; } }

	public virtual float attackRange { get { return 0f; } }
	public virtual float groundDPS { get { return 0f; } }
	public virtual float airDPS { get { return 0f; } }

	public event Action<Target> onDestroyed;
	public event Action<Target, Damage> onHit;
	public event Action<Target, float> onHealthUpdated;

	/// <summary>
	/// Makes a copy of this prefab that keeps the prefab's name, since factions match structures by
	/// name.
	/// </summary>
	public T Instantiate<T>(Vector3 position, Quaternion rotation) where T : Target {
		T target = (T)Instantiate(this, position, rotation);
		target.name = name;

		return target;
	}

	/// <summary>
	/// Joins the faction: it raises the faction's onElementAdded, so subclasses set up what its
	/// listeners read before calling this.
	/// </summary>
	public virtual void Init(Faction faction) {
		this.faction = faction;
		destroyed = false;
		lostHitPoints = 0f;

		RegisterElement();
		faction.AddElement(this);
	}

	/// <summary>
	/// The damage is lowered by the armour level of the target's faction; at zero health the target
	/// explodes.
	/// </summary>
	public virtual void Hit(Damage damage) {
		float damageRate = 1f - ARMOR_UPGRADE_RATE * faction.upgradesController.armorsUpgrade.level;
		SetLostHitPoints(lostHitPoints + damage.value * damageRate);

		if (onHit != null) onHit(this, damage);

		if (hitPoints <= 0f) Explose();
	}

	public void SetHealthRate(float healthRate) {
		SetLostHitPoints((1f - Mathf.Clamp01(healthRate)) * health);
	}

	private void SetLostHitPoints(float value) {
		lostHitPoints = Mathf.Clamp(value, 0f, health);

		if (onHealthUpdated != null) onHealthUpdated(this, heathRate);
	}

	/// <summary>
	/// Adds a share of the full health.
	/// </summary>
	public void RestoreHealth(float value) {
		SetHealthRate(heathRate + value);
	}

	/// <summary>
	/// A target hidden by the fog can't be picked.
	/// </summary>
	public virtual void SetVisible(bool value) {
		disable = !value;
	}

	public virtual void Explose() {
		Destroy();
	}

	/// <summary>
	/// Leaves the game: onDestroyed makes the faction and every listener drop it. The object itself
	/// stays until Remove, but acts no more (no Update or FixedUpdate of its own in the meantime).
	/// </summary>
	public virtual void Destroy() {
		destroyed = true;
		enabled = false;
		UnregisterElement();

		if (onDestroyed != null) onDestroyed(this);
	}

	public void Remove() {
		UnityEngine.Object.Destroy(gameObject);
	}
}
