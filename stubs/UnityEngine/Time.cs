// Stand-in for the Unity engine: Time, the clock that EngineLoop advances frame by frame.
namespace UnityEngine
{
	public class Time
	{
		internal static double scaledTime, unscaledNow, fixedNow;
		internal static float frameDelta, unscaledFrameDelta;
		internal static bool inFixedUpdate;

		public static float time { get { return (float)(inFixedUpdate ? fixedNow : scaledTime); } }

		public static float deltaTime { get { return inFixedUpdate ? fixedDeltaTime : frameDelta; } }

		public static float fixedDeltaTime = 0.02f;

		public static float timeScale = 1f;

		public static float unscaledTime { get { return (float)unscaledNow; } }

		public static float unscaledDeltaTime { get { return unscaledFrameDelta; } }

		// the loop's own clock (frames of EngineLoop.frameStep), so that runs repeat exactly
		public static float realtimeSinceStartup { get { return (float)unscaledNow; } }

		internal static void Reset() {
			scaledTime = unscaledNow = fixedNow = 0;
			frameDelta = unscaledFrameDelta = 0f;
			inFixedUpdate = false;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
