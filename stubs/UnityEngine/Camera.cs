// Stand-in for the Unity engine: Camera, a real perspective or orthographic projection onto the Screen.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;

		static readonly List<Camera> cameras = new List<Camera>();

		public Camera() { cameras.Add(this); }

		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		// the first enabled active camera tagged MainCamera
		public static Camera main {
			get {
				foreach (Camera c in allCameras)
					if (c.CompareTag("MainCamera"))
						return c;
				return null;
			}
		}

		// enabled cameras of active objects in the scene (not of prefabs)
		public static Camera[] allCameras {
			get {
				cameras.RemoveAll(c => c.destroyed);
				return cameras.FindAll(c => c.enabled && c.gameObject.inScene && c.gameObject.activeInHierarchy).ToArray();
			}
		}

		// half the view's height and width at distance 1 (perspective) or in world units (orthographic)
		Vector2 HalfSize() {
			float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		// viewport (0..1, 0..1, distance along the view) and world points
		Vector3 WorldToViewport(Vector3 position) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfSize();
			float scale = orthographic ? 1f : local.z;
			float nx = local.x / (half.x * scale), ny = local.y / (half.y * scale);
			return new Vector3((nx + 1f) * 0.5f, (ny + 1f) * 0.5f, local.z);
		}

		Vector3 ViewportToWorld(Vector3 viewport) {
			Vector2 half = HalfSize();
			float scale = orthographic ? 1f : viewport.z;
			var local = new Vector3((viewport.x * 2f - 1f) * half.x * scale, (viewport.y * 2f - 1f) * half.y * scale, viewport.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 v = WorldToViewport(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		// from the near plane, away from the camera
		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 origin = ViewportToWorld(new Vector3(position.x / pixelWidth, position.y / pixelHeight, nearClipPlane));
			Vector3 direction = orthographic ? transform.forward : origin - transform.position;
			return new Ray(origin, direction);
		}
	}
}
