// Stand-in for the Unity engine: OffMeshLinkData (there are no off-mesh links here).
namespace UnityEngine.AI
{
	public struct OffMeshLinkData
	{
		public Vector3 endPos { get; }
	}
}
