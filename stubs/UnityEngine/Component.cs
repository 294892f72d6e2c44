// Stand-in for Unity's UnityEngine API (Component, Behaviour) for this project.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go != null ? go.tr : null; } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;

        /// <summary>Turning a MonoBehaviour on or off runs its OnEnable / OnDisable (when its object is active).</summary>
        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                if (this is MonoBehaviour mb) Runtime.RefreshOne(mb);
            }
        }
    }
}
