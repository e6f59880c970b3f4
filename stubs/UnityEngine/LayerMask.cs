// Stand-in for the Unity engine: LayerMask, a bit mask of layers.
namespace UnityEngine
{
	public struct LayerMask
	{
		int mask;

		public static implicit operator int(LayerMask mask) { return mask.mask; }
	}
}
