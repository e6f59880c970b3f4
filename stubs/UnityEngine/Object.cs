// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object (fake null, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;

		internal string objectName = "";
		internal bool destroyed;
		int id = ++lastId;

		public string name {
			get { return this is Component c ? c.gameObject.objectName : objectName; }
			set { if (this is Component c) c.gameObject.objectName = value; else objectName = value; }
		}

		public override bool Equals(object other) {
			if (other == null || other is Object)
				return this == (Object)other;
			return false;
		}

		public override int GetHashCode() { return id; }

		public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b) {
			if (IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		internal Object MakeShallowCopy() {
			var copy = (Object)MemberwiseClone();
			copy.id = ++lastId;
			return copy;
		}

		// Instantiate

		public static Object Instantiate(Object original) {
			return ObjectCopier.Copy(original, null, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return ObjectCopier.Copy(original, null, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) {
			return ObjectCopier.Copy(original, parent, true, position, rotation);
		}

		public static Object Instantiate(Object original, Transform parent) {
			return ObjectCopier.Copy(original, parent, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original) where T : Object {
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
			return (T)Instantiate((Object)original, position, rotation, parent);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object {
			return (T)Instantiate((Object)original, parent);
		}

		// Destroy

		public static void Destroy(Object obj) { EngineLoop.QueueDestroy(obj); }

		public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			// A child's root is marked here; Unity logs a warning for an object that is not at the
			// root and does not keep it.
			if (go != null)
				go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		// Find

		public static Object FindObjectOfType(Type type) {
			foreach (Object o in EngineLoop.FindAll(type))
				return o;
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object {
			return (T)FindObjectOfType(typeof(T));
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			var list = new List<T>();
			foreach (Object o in EngineLoop.FindAll(typeof(T)))
				list.Add((T)o);
			return list.ToArray();
		}
	}
}
