// Stand-in for Unity's UnityEngine API (MonoBehaviour: coroutines, Invoke) for this project.
// The player loop in Runtime.cs calls Awake/OnEnable/Start/FixedUpdate/Update/LateUpdate/OnDisable/OnDestroy by reflection.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, awakeRunning, onEnabled, started;

        public static void print(object message) { Debug.Log(message); }

        /// <summary>Runs the routine at once up to its first yield, then from the player loop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = Messages.CallByName(this, methodName, value, true);
            if (result is IEnumerator routine) return Coroutines.Start(this, routine, methodName);
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

        /// <summary>Stops the coroutines of this behaviour that were started by this method name.</summary>
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName); }

        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, routine); }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }

        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        /// <summary>Calls the method after that many seconds of scaled time.</summary>
        public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Invokes.Add(this, methodName, time, repeatRate); }

        public void CancelInvoke() { Invokes.Cancel(this, null); }

        public void CancelInvoke(string methodName) { Invokes.Cancel(this, methodName); }

        public bool IsInvoking() { return Invokes.IsInvoking(this, null); }

        public bool IsInvoking(string methodName) { return Invokes.IsInvoking(this, methodName); }
    }
}
