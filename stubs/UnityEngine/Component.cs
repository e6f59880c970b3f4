// Stand-in for the Unity engine: Component, anything attached to a GameObject.
namespace UnityEngine
{
	public class Component : Object
	{
		readonly GameObject owner;
		internal bool awoken, enableSent, started;
		internal System.Reflection.MethodInfo[] loopMethods; // Start, FixedUpdate, Update, LateUpdate (EngineLoop)

		public Component() {
			owner = GameObject.adding;
		}

		public GameObject gameObject { get { return owner; } }

		public Transform transform { get { return owner.transform; } }

		public bool CompareTag(string tag) { return owner.tag == tag; }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }

		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }

		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
	}
}
