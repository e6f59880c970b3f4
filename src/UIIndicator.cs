using UnityEngine;

/// <summary>
/// An indicator that shows one of several states (e.g. full, half, empty; or the steps of a
/// spinner).
/// </summary>
public class UIIndicator : MonoBehaviour {
	public int state { get; private set; }

	public bool show {
		get { return gameObject.activeInHierarchy; }
	}

	public void SetState(int value) {
		state = value;
	}
}
