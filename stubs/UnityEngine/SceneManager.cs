// Stand-in for the Unity engine: SceneManager, scene loads through the builders registered with EngineLoop.
namespace UnityEngine.SceneManagement
{
	public class SceneManager
	{
		// the load takes effect at the end of the frame
		public static void LoadScene(string sceneName) { EngineLoop.RequestScene(sceneName); }

		public static Scene GetActiveScene() { return new Scene(EngineLoop.sceneName); }
	}
}
