using System;
using UnityEngine;

/// <summary>
/// Watches the fog for the player: tells when enemies come into sight and when none are left in
/// sight, and gives the messages for the notification bar. Quiet until activated.
/// </summary>
public class NotificationSystem : MonoBehaviour {
	// Fixed steps between two looks at the enemies.
	private const int DELAY = 10;

	// Seconds (game time) before another enemy comes with an alert and a message.
	public float alertDelay = 10f;
	public string enemyDetectedMessage = "Enemy detected";
	public string areaCleanedMessage = "Area cleared";

	public event Action<NotificationSystem, bool> onEnemyDetected;
	public event Action<NotificationSystem> onAreaCleaned;
	public event Action<NotificationSystem, string> onNotificationMessage;

	private Faction faction;
	private FogOfWar fogOfWar;
	private bool active;
	private bool enemyDetected;
	private bool alerted;
	private float nextAlertTime;
	private int tick;

	public void Init(PlayerContoller playerContoller, Faction faction) {
		this.faction = faction;
		fogOfWar = FogOfWar.Find();
	}

	public void ActivateNotification(bool value) {
		active = value;
	}

	void FixedUpdate() {
		if (active && ++tick % DELAY == 0) {
			bool detected = IsEnemyVisible();
			if (detected != enemyDetected) {
				enemyDetected = detected;
				if (detected) {
					// A battle that flares up again soon after the last alert goes without one.
					alerted = Time.time >= nextAlertTime;
					if (alerted) {
						nextAlertTime = Time.time + alertDelay;
					}
					if (onEnemyDetected != null) {
						onEnemyDetected(this, alerted);
					}
					if (alerted) {
						Notify(enemyDetectedMessage);
					}
				} else {
					if (onAreaCleaned != null) {
						onAreaCleaned(this);
					}
					// Only a sighting that was announced gets its all-clear.
					if (alerted) {
						Notify(areaCleanedMessage);
					}
				}
			}
		}
	}

	private bool IsEnemyVisible() {
		for (int i = 0; i < faction.targets.Count; i++) {
			if (fogOfWar.CheckVisibility(faction.targets[i].position)) {
				return true;
			}
		}
		return false;
	}

	private void Notify(string message) {
		if (onNotificationMessage != null) {
			onNotificationMessage(this, message);
		}
	}
}
