// Stand-in for the Unity engine: MeshFilter, the holder of a renderer's mesh.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		Mesh shared;

		// as in Unity: on first use a copy of the shared mesh (or a new one), this filter's own from then on
		public Mesh mesh {
			get {
				if (shared == null || shared.instanceOf != this) {
					shared = shared == null ? new Mesh() : new Mesh(shared);
					shared.instanceOf = this;
				}
				return shared;
			}
			set {
				shared = value;
				if (value != null)
					value.instanceOf = this;
			}
		}
	}
}
