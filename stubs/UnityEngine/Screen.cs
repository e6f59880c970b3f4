// Stand-in for the Unity engine: Screen, of a fixed size.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}
}
