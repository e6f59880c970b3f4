// Stand-in for the Unity engine: GameObject, a named holder of components with its own Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds the component list and the active flag that the loop reads. AddComponent creates each
	/// component through AddComponentSilently, which sets adding so the new component can find its
	/// owner, and then lets EngineLoop.Wake send Awake and OnEnable.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal static GameObject adding; // the object a component being constructed belongs to

		internal readonly List<Component> components = new List<Component>();
		internal bool dontDestroyOnLoad;
		internal bool prefab; // set on the root of a tree kept out of the scene (EngineLoop.MakePrefab)
		internal bool active = true;
		Transform ownTransform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components) {
			objectName = name;
			EngineLoop.AddObject(this);
			ownTransform = (Transform)AddComponentSilently(typeof(Transform));
			foreach (Type t in components)
				AddComponent(t);
		}

		public Transform transform { get { return ownTransform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy {
			get {
				for (Transform t = ownTransform; t != null; t = t.parent)
					if (!t.gameObject.active)
						return false;
				return true;
			}
		}

		// in the live scene: not destroyed and not part of a prefab tree
		internal bool inScene { get { return !destroyed && !ownTransform.root.gameObject.prefab; } }

		public void SetActive(bool value) {
			if (active == value)
				return;
			if (value) {
				active = true;
				EngineLoop.WakeTree(this);
			} else {
				var wasEnabled = new List<Component>();
				foreach (Component c in ComponentsInTree())
					if (c.enableSent)
						wasEnabled.Add(c);
				active = false;
				foreach (Component c in wasEnabled)
					if (!c.gameObject.activeInHierarchy)
						EngineLoop.Disable(c);
			}
		}

		internal IEnumerable<Component> ComponentsInTree() {
			foreach (Component c in components.ToArray())
				yield return c;
			foreach (Transform child in ownTransform.children.ToArray())
				foreach (Component c in child.gameObject.ComponentsInTree())
					yield return c;
		}

		// AddComponent

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType) {
			// Only m_Type0 is read here, while Unity adds every type that a RequireComponent
			// names, up to three.
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (r.m_Type0 != null && GetComponent(r.m_Type0) == null)
					AddComponent(r.m_Type0);
			Component c = AddComponentSilently(componentType);
			EngineLoop.Wake(c);
			return c;
		}

		// creates the component (its constructor and field initialisers run) without sending any message
		internal Component AddComponentSilently(Type componentType) {
			GameObject saved = adding;
			adding = this;
			Component c;
			try {
				c = (Component)Activator.CreateInstance(componentType, true);
			} finally {
				adding = saved;
			}
			components.Add(c);
			EngineLoop.AddComponent(c);
			return c;
		}

		// GetComponent

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type) {
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive) {
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			var list = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, list);
			var result = new T[list.Count];
			for (int i = 0; i < list.Count; i++)
				result[i] = (T)(object)list[i];
			return result;
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> list) {
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					list.Add(c);
			foreach (Transform child in ownTransform.children)
				child.gameObject.CollectInChildren(type, includeInactive, list);
		}
	}
}
