// Stand-in for Unity's UnityEngine.Coroutine, YieldInstruction and WaitForSeconds (the engine is not on this machine).
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal string methodName;
		internal bool done;
		internal object waitFor;
		internal int frame;
		internal float until;
		internal Coroutine() { }
	}
}
