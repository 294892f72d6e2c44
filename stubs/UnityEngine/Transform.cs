// Stand-in for Unity's UnityEngine API (Transform) for this project.
// Positions compose with the parents' positions and scales; rotations are kept but do not turn positions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform mParent;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 mLocalPosition;
        internal Vector3 mLocalScale = Vector3.one;
        internal Vector3 mLocalEuler;

        internal Transform() { }

        /// <summary>Setting the parent keeps the world position and scale, like Unity.</summary>
        public Transform parent
        {
            get { return mParent; }
            set
            {
                if (value == mParent) return;
                Vector3 pos = position, scale = lossyScale, euler = eulerAngles;
                if (mParent != null) mParent.children.Remove(this);
                mParent = value;
                if (value != null) value.children.Add(this);
                position = pos;
                Vector3 ps = value != null ? value.lossyScale : Vector3.one;
                mLocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                mLocalEuler = value != null ? euler - value.eulerAngles : euler;
                Runtime.Refresh(go);
            }
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
        public Vector3 lossyScale { get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }
        public Vector3 localEulerAngles { get { return mLocalEuler; } set { mLocalEuler = value; } }
        /// <summary>
        /// World angles here are the plain sum of the parents' Euler angles, whereas Unity composes
        /// rotations as quaternions, so the two agree only for turns about a single axis.
        /// </summary>
        public Vector3 eulerAngles { get { return mParent == null ? mLocalEuler : mParent.eulerAngles + mLocalEuler; } }

        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = p - position, s = lossyScale;
            return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
        }

        public Transform root { get { Transform t = this; while (t.mParent != null) t = t.mParent; return t; } }

        /// <summary>A child by name (inactive ones too), or a descendant by a path "a/b/c".</summary>
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in current.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        /// <summary>Enumerates the children as they were when the loop began.</summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }
}
