// Stand-in for Unity's UnityEngine API (GameObject) for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal readonly Transform tr;
        internal bool activeSelfFlag = true;
        internal bool isAsset;
        internal bool kept;

        public GameObject(string name)
        {
            this.name = name;
            isAsset = Runtime.InAssetMode;
            tr = new Transform();
            Attach(tr);
            // Unlike Unity, where every new GameObject joins the open scene, an object built while
            // Runtime.InAssetMode is set is left out of the scene list, and Attach keeps its
            // MonoBehaviours out of Runtime.behaviours.
            if (!isAsset) Runtime.Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            if (!isAsset && c is MonoBehaviour mb) Runtime.behaviours.Add(mb);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return tr; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        /// <summary>Unity 4: reads as activeInHierarchy, sets as SetActive.</summary>
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get { return activeSelfFlag && (tr.mParent == null || tr.mParent.go.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            Runtime.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Awake (and OnEnable if active) run at once, except while a scene or prefab is being built.</summary>
        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            Runtime.Refresh(this);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public T[] GetComponents<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (Component c in comps) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        /// <summary>Depth first over this object and its children; active objects only (Unity 4).</summary>
        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy) return null;
            Component c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in tr.children)
            {
                c = child.go.GetComponentInChildren(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }

        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in comps) if (c is T t) list.Add(t);
            foreach (Transform child in tr.children) child.go.CollectInChildren(list, includeInactive);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        /// <summary>Calls the named method (0 or 1 argument, any access) on every MonoBehaviour of this active object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Messages.Deliver(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>An active scene object by name, or by path when the name holds '/' ("/Root/Child" from the root).</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject g in Runtime.sceneObjects)
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (name.IndexOf('/') < 0) { if (g.name == name) return g; continue; }
                string path = Runtime.PathOf(g);
                if (name[0] == '/' ? path == name.Substring(1) : path == name || path.EndsWith("/" + name)) return g;
            }
            return null;
        }
    }
}
