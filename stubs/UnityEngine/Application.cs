// Stand-in for the Unity engine: Application, quitting and opening addresses.
namespace UnityEngine
{
	public class Application
	{
		public static void Quit() { EngineLoop.quit = true; }

		// written through EngineLoop.log and raised as EngineLoop.onOpenURL
		public static void OpenURL(string url) { EngineLoop.OpenURL(url); }
	}
}
