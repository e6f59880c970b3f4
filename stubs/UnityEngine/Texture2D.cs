// Stand-in for the Unity engine: Texture2D, an image that holds nothing.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { }
	}
}
