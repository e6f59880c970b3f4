// Stand-in for the Unity engine: Screen, a fixed size that the host sets.
namespace UnityEngine
{
	public static class Screen
	{
		static int screenWidth = 1024, screenHeight = 768;

		public static int width { get { return screenWidth; } }
		public static int height { get { return screenHeight; } }
		public static float dpi { get { return 132f; } }
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static void SetResolution(int width, int height, bool fullscreen) {
			screenWidth = width;
			screenHeight = height;
			fullScreen = fullscreen;
		}
	}
}
