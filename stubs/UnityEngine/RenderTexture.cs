// Stand-in for the Unity engine: RenderTexture, a target that nothing is drawn into.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { }
	}
}
