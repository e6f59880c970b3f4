// Stand-in for the Unity engine: MonoBehaviour, the base of the game's scripts (Invoke).
namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time); }
	}
}
