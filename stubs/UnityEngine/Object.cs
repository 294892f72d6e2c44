// Stand-in for Unity's UnityEngine API (UnityEngine.Object) for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        readonly int instanceId = nextId++;
        string mName = "";
        internal bool destroyed;

        public string name
        {
            get { Component c = this as Component; return c != null && c.go != null ? c.go.name : mName; }
            set { Component c = this as Component; if (c != null && c.go != null) c.go.name = value; else mName = value; }
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        /// <summary>Like Unity: a destroyed object compares equal to null.</summary>
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>Same object, or null compared with a destroyed one (lists in the stand-in rely on the first part).</summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && IsNull(this)); }

        public override int GetHashCode() { return instanceId; }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        public static Object Instantiate(Object original) { return Runtime.Instantiate(original, null, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Runtime.Instantiate(original, position, rotation); }

        /// <summary>Takes effect at the end of the current frame.</summary>
        public static void Destroy(Object obj) { Runtime.QueueDestroy(obj); }

        public static void DontDestroyOnLoad(Object target) { Runtime.Keep(target); }

        /// <summary>Every loaded scene object of the type on an active game object (no assets, nothing inactive).</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = Runtime.FindAll(type);
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }

        public static Object FindObjectOfType(Type type)
        {
            List<Object> found = Runtime.FindAll(type);
            return found.Count > 0 ? found[0] : null;
        }
    }
}
