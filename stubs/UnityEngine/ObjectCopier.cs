// Stand-in for the Unity engine (stand-in only): the copying behind Object.Instantiate, done as Unity serialises.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class ObjectCopier
	{
		const int maxDepth = 10; // Unity stops at a nesting depth too; it also keeps cycles out
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> fieldsByType = new Dictionary<Type, FieldInfo[]>();

		internal static Object Copy(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation) {
			if (!(original is GameObject) && !(original is Component)) {
				// Member-by-member clone, so list and array fields stay shared with the original;
				// Unity's copy of a ScriptableObject gets its own.
				Object copy = original.MakeShallowCopy();
				copy.objectName = original.objectName + "(Clone)";
				return copy;
			}
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = null;
			EngineLoop.Deferred(() => {
				root = CopyTree(source, map, pairs);
				root.objectName = source.objectName + "(Clone)";
				foreach (var pair in pairs)
					CopyFields(pair.Key, pair.Value, map);
				Transform t = root.transform, s = source.transform;
				if (parent != null) {
					t.SetParent(parent, false);
				} else if (s.parent != null) {
					t.position = s.position;
					t.rotation = s.rotation;
				}
				if (placed) {
					t.position = position;
					t.rotation = rotation;
				}
				foreach (var pair in pairs)
					EngineLoop.Wake(pair.Value);
			});
			return original is GameObject ? root : map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs) {
			var go = new GameObject(source.objectName);
			go.tag = source.tag;
			go.layer = source.layer;
			go.active = source.active;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components) {
				if (c is Transform)
					continue;
				Component copy = go.AddComponentSilently(c.GetType());
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, map, pairs).transform.SetParent(go.transform, false);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
			if (from is Behaviour b)
				((Behaviour)to).isEnabled = b.isEnabled;
			foreach (FieldInfo f in Fields(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
		}

		// A value as Unity would serialise and read it back: engine objects inside the copied tree point at their copies,
		// other engine objects stay shared; lists, arrays and serialisable classes are copied deep.
		static object CopyValue(object value, Dictionary<Object, Object> map, int depth) {
			// A null field of a serialisable class stays null in the copy; Unity's serialiser
			// would put a new default instance there.
			if (value == null)
				return null;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || value is decimal)
				return value;
			if (value is Object o) {
				Object copy;
				return map.TryGetValue(o, out copy) ? copy : o;
			}
			if (t.IsValueType && t.Assembly == engine)
				return value; // Vector3, Color, Keyframe...: copied as values
			if (depth > maxDepth)
				return t.IsValueType ? value : null;
			if (value is Array array) {
				Type element = t.GetElementType();
				Array result = Array.CreateInstance(element, array.Length);
				if (element.IsPrimitive || element.IsEnum || element == typeof(string) || (element.IsValueType && element.Assembly == engine)) {
					Array.Copy(array, result, array.Length);
					return result;
				}
				for (int i = 0; i < array.Length; i++)
					result.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				return result;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var result = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					result.Add(CopyValue(item, map, depth + 1));
				return result;
			}
			if (t.Assembly != engine && !IsSerializable(t))
				return value; // shared, as an engine holder keeps it
			FieldInfo[] fields = Fields(t);
			if (t.IsValueType && fields.Length == 0)
				return value;
			// a boxed struct from GetValue is already a copy of its own; a class is made anew (its initialisers run)
			object target = t.IsValueType ? value : New(t);
			foreach (FieldInfo f in fields)
				f.SetValue(target, CopyValue(f.GetValue(value), map, depth + 1));
			return target;
		}

		static object New(Type t) {
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		// what Unity serialises of a type: public fields and [SerializeField] ones of serialisable types, not static,
		// readonly, const, [NonSerialized] or delegates; of an engine stand-in type, all its instance fields but delegates
		static FieldInfo[] Fields(Type type) {
			FieldInfo[] cached;
			if (fieldsByType.TryGetValue(type, out cached))
				return cached;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
					&& t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) {
				bool ofEngine = t.Assembly == engine;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					if (!ofEngine && (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !IsSerializable(f.FieldType)
							|| (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))))
						continue;
					list.Add(f);
				}
			}
			cached = list.ToArray();
			fieldsByType[type] = cached;
			return cached;
		}

		static bool IsSerializable(Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
				return true;
			if (typeof(Object).IsAssignableFrom(t) || t.Assembly == engine)
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			// A list of lists or an array of arrays counts as serialisable here; Unity does not
			// serialise such nested collections.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializable(t.GetGenericArguments()[0]);
			if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t))
				return false;
			return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}
	}
}
