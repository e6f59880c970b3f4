// Stand-in for the Unity engine: Debug, log lines written through EngineLoop.log.
namespace UnityEngine
{
	public class Debug
	{
		public static void Log(object message) { EngineLoop.log(message != null ? message.ToString() : "Null"); }
	}
}
