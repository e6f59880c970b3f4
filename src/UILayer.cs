using UnityEngine;

/// <summary>
/// A group of UI parts; show is whether it is visible.
/// </summary>
public class UILayer : MonoBehaviour {
	public bool show {
		get { return gameObject.activeInHierarchy; }
	}
}
