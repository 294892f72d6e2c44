// Stand-in for Unity's UnityEngine API: calls script methods by name (lifecycle, SendMessage, Invoke, StartCoroutine(string)) for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), List<MethodInfo>> cache = new Dictionary<(Type, string), List<MethodInfo>>();

        /// <summary>Instance methods of that name, any access, most derived class first.</summary>
        static List<MethodInfo> Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out List<MethodInfo> found)) return found;
            found = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) found.Add(m);
            cache[(type, name)] = found;
            return found;
        }

        static MethodInfo Pick(Type type, string name, object value)
        {
            MethodInfo none = null, one = null;
            foreach (MethodInfo m in Find(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (none == null) none = m; }
                else if (one == null && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) one = m;
            }
            if (value != null) return one ?? none;
            return none ?? one;
        }

        static object Call(MonoBehaviour target, MethodInfo m, object value)
        {
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { value });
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
            MethodInfo m = NoArgs(mb.GetType(), name);
            if (m == null) return;
            object result = Call(mb, m, null);
            if (result is IEnumerator routine) Coroutines.Start(mb, routine, null);
        }

        static readonly Dictionary<(Type, string), MethodInfo> noArgs = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo NoArgs(Type type, string name)
        {
            if (noArgs.TryGetValue((type, name), out MethodInfo m)) return m;
            foreach (MethodInfo c in Find(type, name)) if (c.GetParameters().Length == 0) { m = c; break; }
            noArgs[(type, name)] = m;
            return m;
        }

        /// <summary>Calls a method by name and returns what it returned (for Invoke and StartCoroutine(string)).</summary>
        internal static object CallByName(MonoBehaviour mb, string name, object value, bool coroutine)
        {
            MethodInfo m = Pick(mb.GetType(), name, value);
            if (m == null)
            {
                if (!coroutine) Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
                return null;
            }
            return Call(mb, m, value);
        }

        /// <summary>SendMessage on one object: every MonoBehaviour that has the method; inactive objects get nothing.</summary>
        internal static bool Deliver(GameObject g, string name, object value)
        {
            if (g == null || !g.activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in g.comps.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                MethodInfo m = Pick(mb.GetType(), name, value);
                if (m == null) continue;
                received = true;
                object result = Call(mb, m, value);
                if (result is IEnumerator routine) Coroutines.Start(mb, routine, null);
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
            Coroutine co = new Coroutine { owner = owner, methodName = methodName, root = routine };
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

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in all) if (co.owner == (object)owner && co.root == routine) co.done = true;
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

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (Entry e in list) if (e.owner == (object)owner && (method == null || e.method == method)) e.cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (Entry e in list) if (!e.cancelled && e.owner == (object)owner && (method == null || e.method == method)) return true;
            return false;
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
                Messages.CallByName(e.owner, e.method, null, false);
            }
            list.RemoveAll(e => e.cancelled);
        }
    }
}
