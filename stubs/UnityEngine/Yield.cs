// Stand-in for Unity's UnityEngine API (yield instructions, Coroutine, AsyncOperation) for this project.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitingOn;     // the last yielded value
        internal int yieldFrame;
        internal float resumeTime;
        internal bool yieldedAtEndOfFrame;
    }

    /// <summary>A scene being loaded by Application.LoadLevelAsync: progress rises over a few frames, then the load.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string level;
        internal int framesLeft = 3;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}
