// Stand-in for Unity's UnityEngine API: the copying done by Object.Instantiate, for this project.
// Game scripts: public or [SerializeField] fields of serializable types are copied (Unity's rules); the other fields
// keep the values the clone's constructor gave them. Stand-ins in the stubs assembly: every field that is not
// [NonSerialized] and has a serializable type. References to objects inside the cloned hierarchy point at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly object Skip = new object();

        internal static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            GameObject clone = new GameObject(source.name);
            clone.activeSelfFlag = source.activeSelfFlag;
            map[source] = clone;
            map[source.tr] = clone.tr;
            clone.tr.mLocalPosition = source.tr.mLocalPosition;
            clone.tr.mLocalScale = source.tr.mLocalScale;
            clone.tr.mLocalEuler = source.tr.mLocalEuler;
            foreach (Component c in source.comps)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in source.tr.children)
            {
                GameObject childClone = CloneTree(child.go, map, pairs);
                childClone.tr.mParent = clone.tr;
                clone.tr.children.Add(childClone.tr);
            }
            return clone;
        }

        internal static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).mEnabled = b.mEnabled;
            CopyFields(from, to, map, 0, true);
        }

        static bool EngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform);
        }

        /// <summary>The serializable fields of a component (ofComponent) or of a [Serializable] class or struct: public and
        /// [SerializeField] ones, and for a component class of the stubs assembly every one.</summary>
        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth, bool ofComponent)
        {
            for (Type t = from.GetType(); t != null && !EngineBase(t); t = t.BaseType)
            {
                bool all = ofComponent && t.Assembly == stubs;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || !Serializable(f.FieldType)) continue;
                    if (!all && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    object value = Copy(f.GetValue(from), map, depth);
                    if (value != Skip) f.SetValue(to, value);
                }
            }
        }

        static bool Plain(Type t) { return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal); }

        static bool EngineStruct(Type t) { return t.IsValueType && t.Namespace == "UnityEngine" && t.Assembly == stubs; }

        static bool Custom(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System")
                && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface;
        }

        static bool Serializable(Type t)
        {
            if (Plain(t) || typeof(Object).IsAssignableFrom(t)) return true;
            // Unity serializes no nested collections, such as a List of arrays or an array of
            // Lists. This test accepts any nesting of one-dimensional arrays and Lists, so such
            // fields are copied here.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return EngineStruct(t) || Custom(t);
        }

        static object Copy(object value, Dictionary<object, object> map, int depth)
        {
            // A null field of a [Serializable] class stays null in the clone, while Unity's
            // serializer fills such a field with a new instance.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = value.GetType();
            if (Plain(t)) return value;
            if (depth > 7) return Skip;
            if (t.IsArray)
            {
                Array src = (Array)value;
                Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    object e = Copy(src.GetValue(i), map, depth + 1);
                    if (e != Skip) dst.SetValue(e, i);
                }
                return dst;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList dst = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    object e = Copy(item, map, depth + 1);
                    dst.Add(e == Skip ? null : e);
                }
                return dst;
            }
            if (EngineStruct(t)) return value;
            if (!Custom(t)) return Skip;
            // The copy takes the value's runtime type, so a derived object stays derived. Unity
            // serializes such a class as the field's declared type.
            object copy = t.IsValueType ? value
                : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, copy, map, depth + 1, false);
            return copy;
        }
    }
}
