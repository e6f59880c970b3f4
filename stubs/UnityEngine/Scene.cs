// Stand-in for the Unity engine: Scene, the name of a loaded scene.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly string sceneName;

		internal Scene(string name) {
			sceneName = name;
		}

		public string name { get { return sceneName; } }
	}
}
