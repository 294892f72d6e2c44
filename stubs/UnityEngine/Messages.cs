// Stand-in for Unity's UnityEngine API: calls script methods by name (lifecycle, SendMessage, Invoke, StartCoroutine(string)) for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        /// <summary>A method a message can call, with the type of its one parameter (null: it takes none).</summary>
        sealed class Receiver
        {
            public MethodInfo method;
            public Type parameter;
        }

        static readonly Dictionary<(Type, string), List<Receiver>> cache = new Dictionary<(Type, string), List<Receiver>>();

        /// <summary>Instance methods of that name with at most one parameter, any access, most derived class first.</summary>
        static List<Receiver> Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out List<Receiver> found)) return found;
            found = new List<Receiver>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length <= 1) found.Add(new Receiver { method = m, parameter = ps.Length == 0 ? null : ps[0].ParameterType });
                }
            cache[(type, name)] = found;
            return found;
        }

        static Receiver Pick(Type type, string name, object value)
        {
            Receiver none = null, one = null;
            foreach (Receiver r in Find(type, name))
            {
                if (r.parameter == null) { if (none == null) none = r; }
                else if (one == null && (value == null ? !r.parameter.IsValueType : r.parameter.IsInstanceOfType(value))) one = r;
            }
            if (value != null) return one ?? none;
            return none ?? one;
        }

        static object Call(MonoBehaviour target, Receiver r, object value)
        {
            try
            {
                return r.method.Invoke(target, r.parameter == null ? null : new object[] { value });
            }
            catch (TargetInvocationException ex)
            {
                Runtime.Report(ex.InnerException ?? ex);
                return null;
            }
        }

        /// <summary>Runs a lifecycle message (Awake, Start, Update, ...) if the script has it; an IEnumerator Start runs as a coroutine.</summary>
        internal static void Lifecycle(MonoBehaviour mb, string name)
        {
            foreach (Receiver r in Find(mb.GetType(), name))
                if (r.parameter == null)
                {
                    if (Call(mb, r, null) is IEnumerator routine) Coroutines.Start(mb, routine, null);
                    return;
                }
        }

        /// <summary>Calls a method by name, without a value, and returns what it returned (for Invoke and StartCoroutine(string)).</summary>
        internal static object CallByName(MonoBehaviour mb, string name, bool coroutine)
        {
            // When no parameterless method exists, Pick falls back to a one-parameter method whose
            // parameter type is not a value type, and Call passes it null. Unity's Invoke calls
            // only methods with no parameters.
            Receiver r = Pick(mb.GetType(), name, null);
            if (r == null)
            {
                // For StartCoroutine(string), a missing method returns null and logs nothing,
                // whereas Unity logs that the coroutine couldn't be started.
                if (!coroutine) Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
                return null;
            }
            return Call(mb, r, null);
        }

        /// <summary>SendMessage on one object: every MonoBehaviour that has the method; inactive objects get nothing.</summary>
        internal static bool Deliver(GameObject g, string name, object value)
        {
            if (g == null || !g.activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in g.comps.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                Receiver r = Pick(mb.GetType(), name, value);
                if (r == null) continue;
                received = true;
                if (Call(mb, r, value) is IEnumerator routine) Coroutines.Start(mb, routine, null);
            }
            return received;
        }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.destroyed || owner.go == null || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, methodName = methodName };
            co.stack.Push(routine);
            all.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; break; }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Runtime.Report(ex); co.done = true; break; }
                if (co.done) break;
                if (!moved) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is Coroutine other && other.done) continue;
                co.waitingOn = y;
                co.yieldFrame = Time.frameCount;
                co.yieldedAtEndOfFrame = Runtime.inEndOfFrame;
                if (y is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object y = co.waitingOn;
            if (y is WaitForEndOfFrame) return endOfFrame && (co.yieldFrame < Time.frameCount || !co.yieldedAtEndOfFrame);
            if (endOfFrame || co.yieldFrame >= Time.frameCount) return false;
            if (y is WaitForSeconds) return Time.time >= co.resumeTime;
            if (y is Coroutine other) return other.done;
            if (y is AsyncOperation op) return op.isDone;
            return true;
        }

        /// <summary>Resumes every coroutine whose wait is over (after Update, or at the end of the frame).</summary>
        internal static void Run(bool endOfFrame)
        {
            foreach (Coroutine co in all.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed) { co.done = true; continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
            all.RemoveAll(c => c.done);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in all) if (co.owner == (object)owner && co.methodName == methodName) co.done = true;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in all) if (co.owner == (object)owner) co.done = true;
        }
    }

    internal static class Invokes
    {
        sealed class Entry
        {
            public MonoBehaviour owner;
            public string method;
            public float at, repeat;
            public int frame;
            public bool cancelled;
        }

        static readonly List<Entry> list = new List<Entry>();

        internal static void Clear() { list.Clear(); }

        internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
        {
            list.Add(new Entry { owner = owner, method = method, at = Time.time + time, repeat = repeat, frame = Time.frameCount });
        }

        internal static void Cancel(MonoBehaviour owner)
        {
            foreach (Entry e in list) if (e.owner == (object)owner) e.cancelled = true;
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (Entry e in list) if (e.owner == (object)owner && e.method == method) e.cancelled = true;
        }

        /// <summary>Calls each invoke whose time has come (scaled time; at most once per frame each).</summary>
        internal static void Run()
        {
            foreach (Entry e in list.ToArray())
            {
                if (e.cancelled) continue;
                if (e.owner.destroyed) { e.cancelled = true; continue; }
                if (e.frame >= Time.frameCount || Time.time < e.at) continue;
                if (e.repeat > 0f) e.at += e.repeat; else e.cancelled = true;
                Messages.CallByName(e.owner, e.method, false);
            }
            list.RemoveAll(e => e.cancelled);
        }
    }
}
