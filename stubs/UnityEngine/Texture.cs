// Stand-in for the Unity engine: Texture, an image that holds nothing.
namespace UnityEngine
{
	public class Texture : Object
	{
		protected Texture() { }
	}
}
