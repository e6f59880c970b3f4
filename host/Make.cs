using UnityEngine;

/// <summary>
/// Helpers to build scenes in code. Objects are named after the field that holds them.
/// </summary>
public static class Make {
	public static GameObject Object(string name, Transform parent = null) {
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}

	public static T Component<T>(string name, Transform parent = null) where T : Component {
		return Object(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// An object kept out of the scene, to be copied with Instantiate.
	/// </summary>
	public static T Prefab<T>(string name) where T : Component {
		GameObject go = new GameObject(name);
		EngineLoop.MakePrefab(go);
		return go.AddComponent<T>();
	}
}
