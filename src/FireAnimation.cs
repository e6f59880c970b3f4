using UnityEngine;

/// <summary>
/// Shows a weapon's shot. Fire returns how long the shot takes to reach the target, which delays
/// its damage; this base shows nothing and hits at once.
/// </summary>
public class FireAnimation : MonoBehaviour {
	public virtual float Fire(Target target) {
		return 0f;
	}

	/// <summary>
	/// Stops the shot shown, when the weapon stops firing.
	/// </summary>
	public virtual void Release() {
	}
}
