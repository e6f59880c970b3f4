// Stand-in for the Unity engine: Resources, assets loaded by name (the host registers them).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

		// stand-in only: what Load(name) returns
		public static void Register(string name, Object obj) { registered[name] = obj; }

		internal static void Clear() { registered.Clear(); }

		public static Object Load(string path) {
			Object obj;
			return registered.TryGetValue(path, out obj) ? obj : null;
		}

		public static Object Load(string path, Type systemTypeInstance) {
			Object obj = Load(path);
			return systemTypeInstance.IsInstanceOfType(obj) ? obj : null;
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
	}
}
