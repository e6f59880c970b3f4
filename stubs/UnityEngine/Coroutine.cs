// Stand-in for the Unity engine: Coroutine, a running IEnumerator of a MonoBehaviour (stepped by EngineLoop).
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal double resumeAt;
		internal Coroutine waitingFor;
		internal bool done;
		internal int steppedFrame;
	}
}
