// Stand-in for the Unity engine: Shader, only a name.
namespace UnityEngine
{
	public class Shader : Object
	{
		Shader() { }

		public static Shader Find(string name) { return new Shader { objectName = name }; }
	}
}
