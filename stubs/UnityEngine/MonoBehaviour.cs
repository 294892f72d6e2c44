// Stand-in for Unity's UnityEngine API (MonoBehaviour: coroutines, Invoke) for this project.
// The player loop in Runtime.cs calls Awake/OnEnable/Start/FixedUpdate/Update/LateUpdate/OnDisable/OnDestroy by reflection.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, awakeRunning, onEnabled, started;

        /// <summary>Runs the routine at once up to its first yield, then from the player loop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            object result = Messages.CallByName(this, methodName, true);
            if (result is IEnumerator routine) return Coroutines.Start(this, routine, methodName);
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        /// <summary>Stops the coroutines of this behaviour that were started by this method name.</summary>
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName); }

        /// <summary>Calls the method after that many seconds of scaled time.</summary>
        public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Invokes.Add(this, methodName, time, repeatRate); }

        /// <summary>Cancels this behaviour's pending invokes of that method.</summary>
        public void CancelInvoke(string methodName) { Invokes.Cancel(this, methodName); }
    }
}
