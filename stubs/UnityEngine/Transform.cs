// Stand-in for the Unity engine: Transform, position, rotation and scale of a GameObject in its parent's space.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps each transform's local position, rotation and scale and works out world values by
	/// walking up the parent chain on every read, so nothing is cached and a change to a parent
	/// shows at once in all its descendants.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		// hierarchy

		public Transform parent {
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays) {
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = parent;
			if (parent != null)
				parent.children.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 p = parent != null ? parent.lossyScale : Vector3.one;
				localScl = new Vector3(Divide(scale.x, p.x), Divide(scale.y, p.y), Divide(scale.z, p.z));
			}
		}

		/// <summary>
		/// Not a Unity member: it takes this transform out of its parent's child list but keeps
		/// parentTransform, so parent, root and world values still go through the old parent.
		/// </summary>
		internal void LeaveParent() {
			if (parentTransform != null)
				parentTransform.children.Remove(this);
		}

		public Transform root {
			get {
				Transform t = this;
				while (t.parentTransform != null)
					t = t.parentTransform;
				return t;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		// a direct child by name, or a path of names separated by '/'
		public Transform Find(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform found = null;
				foreach (Transform child in t.children)
					if (child.name == part) {
						found = child;
						break;
					}
				if (found == null)
					return null;
				t = found;
			}
			return t;
		}

		/// <summary>
		/// Enumerates a copy of the child list taken when the loop starts, so reparenting children
		/// inside a foreach doesn't disturb it.
		/// </summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		// local values

		public Vector3 localPosition {
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation {
			get { return localRot; }
			set { localRot = value; }
		}

		public Vector3 localScale {
			get { return localScl; }
			set { localScl = value; }
		}

		// world values

		public Vector3 position {
			get { return parentTransform != null ? parentTransform.TransformPoint(localPos) : localPos; }
			set { localPos = parentTransform != null ? parentTransform.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation {
			get { return parentTransform != null ? parentTransform.rotation * localRot : localRot; }
			set { localRot = parentTransform != null ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
		}

		public Vector3 lossyScale {
			get {
				Vector3 p = parentTransform != null ? parentTransform.lossyScale : Vector3.one;
				return new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
			}
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 up { get { return rotation * Vector3.up; } }

		public Matrix4x4 localToWorldMatrix {
			get {
				Matrix4x4 local = Matrix4x4.TRS(localPos, localRot, localScl);
				return parentTransform != null ? parentTransform.localToWorldMatrix * local : local;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		// conversions between local and world space

		public Vector3 TransformPoint(Vector3 position) {
			Vector3 p = localPos + localRot * Scale(localScl, position);
			return parentTransform != null ? parentTransform.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 position) {
			Vector3 p = parentTransform != null ? parentTransform.InverseTransformPoint(position) : position;
			return Unscale(localScl, Quaternion.Inverse(localRot) * (p - localPos));
		}

		public Vector3 InverseTransformVector(Vector3 vector) {
			Vector3 v = parentTransform != null ? parentTransform.InverseTransformVector(vector) : vector;
			return Unscale(localScl, Quaternion.Inverse(localRot) * v);
		}

		// movement

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }

		// in the object's own space, the only one that the scripts use
		public void Rotate(Vector3 eulers, Space relativeTo) { localRot = localRot * Quaternion.Euler(eulers); }

		public void LookAt(Transform target) { LookAt(target.position); }

		public void LookAt(Vector3 worldPosition) {
			Vector3 d = worldPosition - position;
			if (d.x != 0f || d.y != 0f || d.z != 0f)
				rotation = Quaternion.LookRotation(d);
		}

		static Vector3 Scale(Vector3 s, Vector3 v) { return new Vector3(s.x * v.x, s.y * v.y, s.z * v.z); }

		static Vector3 Unscale(Vector3 s, Vector3 v) { return new Vector3(Divide(v.x, s.x), Divide(v.y, s.y), Divide(v.z, s.z)); }

		/// <summary>
		/// A zero scale divides to zero here rather than to infinity or NaN.
		/// </summary>
		static float Divide(float a, float b) { return b != 0f ? a / b : 0f; }
	}
}
