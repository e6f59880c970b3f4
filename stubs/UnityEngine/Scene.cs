// Stand-in for the Unity engine: Scene, the name and build index of a loaded scene.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly string sceneName;
		readonly int index;

		internal Scene(string name, int buildIndex) {
			sceneName = name;
			index = buildIndex;
		}

		public string name { get { return sceneName; } }

		public int buildIndex { get { return index; } }
	}
}
