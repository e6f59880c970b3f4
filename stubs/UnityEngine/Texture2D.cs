// Stand-in for the Unity engine: Texture2D, only its size.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
		}
	}
}
