// Stand-in for the Unity engine: Renderer, a holder of its materials; it draws nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material shared;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial {
			get { return shared; }
			set { shared = value; }
		}

		// as in Unity: on first use a copy of the material set (shared or not), this renderer's own from then on
		public Material material {
			get {
				if (shared != null && shared.instanceOf != this) {
					shared = new Material(shared);
					shared.instanceOf = this;
				}
				return shared;
			}
			set { shared = value; }
		}
	}
}
