// Stand-in for Unity's player loop (UnityEngine API host side) for this project: the host program and the tests
// register scenes and prefabs, load scenes and step frames through this class.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Runtime
    {
        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<AsyncOperation> asyncLoads = new List<AsyncOperation>();
        static readonly List<AsyncOperation> asyncApplying = new List<AsyncOperation>();
        static string pendingLevel;
        static int assetDepth, loadingDepth;
        internal static bool inEndOfFrame;
        static float fixedTimeLeft;

        /// <summary>Exceptions thrown by scripts during lifecycle calls, messages, invokes and coroutines (logged, then
        /// the loop goes on, as in Unity). Tests can check it; Reset clears it.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static bool QuitRequested { get; internal set; }

        public static string ResourcesPath { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        internal static bool InAssetMode { get { return assetDepth > 0; } }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; prefabCache.Remove(path); }

        public static void RegisterAsset(string path, Object asset) { assets[path] = asset; }

        /// <summary>Registered prefab (built once, in asset mode), else registered asset, else null.</summary>
        internal static Object LoadRegistered(string path)
        {
            if (prefabCache.TryGetValue(path, out GameObject cached)) return cached;
            if (prefabBuilders.TryGetValue(path, out Func<GameObject> build))
            {
                assetDepth++;
                GameObject prefab;
                try { prefab = build(); }
                finally { assetDepth--; }
                prefabCache[path] = prefab;
                return prefab;
            }
            return assets.TryGetValue(path, out Object asset) ? asset : null;
        }

        /// <summary>Destroys every object (kept ones too) and clears loads, input, invokes, coroutines, time and the quit
        /// request. Registrations and built prefabs stay.</summary>
        public static void Reset()
        {
            // OnDisable/OnDestroy handlers may make objects again (a lazy getter loading the Manager prefab): those
            // go too, as a new process has none; after a few rounds the rest go without their handlers.
            for (int round = 0; sceneObjects.Count > 0; round++)
                foreach (GameObject g in sceneObjects.ToArray())
                {
                    if (round < 5) { if (g.tr.mParent == null) DestroyNow(g); continue; }
                    foreach (Component c in g.comps) Forget(c);
                    g.destroyed = true;
                    sceneObjects.Remove(g);
                }
            behaviours.Clear();
            destroyQueue.Clear();
            asyncLoads.Clear();
            asyncApplying.Clear();
            pendingLevel = null;
            Coroutines.all.Clear();
            Invokes.Clear();
            Input.Clear();
            Time.Clear();
            fixedTimeLeft = 0f;
            QuitRequested = false;
            Application.loadedLevelName = "";
            Application.reachabilityOverride = null;
            Exceptions.Clear();
            inEndOfFrame = false;
            assetDepth = loadingDepth = 0;
        }

        /// <summary>Loads a scene now: what is not kept is destroyed, then the scene builder runs (Awake/OnEnable after it).</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject g in sceneObjects.ToArray())
                if (!g.destroyed && g.tr.mParent == null && !g.kept) DestroyNow(g);
            Application.loadedLevelName = name;
            loadingDepth++;
            try { build(); }
            finally { loadingDepth--; }
            if (loadingDepth == 0) RefreshList(behaviours.ToArray());
        }

        /// <summary>GetKeyDown is true during the next frame, GetKeyUp the frame after.</summary>
        public static void PressKey(KeyCode key) { Input.Press(key); }

        internal static void RequestLoad(string name) { pendingLevel = name; }

        internal static AsyncOperation RequestLoadAsync(string name)
        {
            AsyncOperation op = new AsyncOperation { level = name };
            asyncLoads.Add(op);
            return op;
        }

        public static void Frames(int count, float deltaTime = 1f / 30f) { for (int i = 0; i < count; i++) Frame(deltaTime); }

        /// <summary>Runs frames until that much unscaled time has passed.</summary>
        public static void Seconds(float seconds, float deltaTime = 1f / 30f)
        {
            int n = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            Frames(Math.Max(n, 1), deltaTime);
        }

        /// <summary>One frame: pending load, time, input, Start, FixedUpdate, Update, invokes, coroutines, LateUpdate,
        /// end-of-frame coroutines, destroys, then a level load asked for during the frame.</summary>
        public static void Frame(float deltaTime = 1f / 30f)
        {
            LoadPending();
            try
            {
                Time.Advance(deltaTime);
                Input.NextFrame();

                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (!mb.destroyed && mb.onEnabled && !mb.started) { mb.started = true; Messages.Lifecycle(mb, "Start"); }

                fixedTimeLeft += Time.deltaTime;
                while (fixedTimeLeft >= Time.fixedDeltaTime)
                {
                    fixedTimeLeft -= Time.fixedDeltaTime;
                    Time.inFixedUpdate = true;
                    try { RunPhase("FixedUpdate"); }
                    finally { Time.inFixedUpdate = false; }
                }

                RunPhase("Update");
                Invokes.Run();
                Coroutines.Run(false);
                RunPhase("LateUpdate");

                inEndOfFrame = true;
                Coroutines.Run(true);
                inEndOfFrame = false;

                for (int i = 0; i < destroyQueue.Count; i++) DestroyNow(destroyQueue[i]);
                destroyQueue.Clear();

                foreach (AsyncOperation op in asyncLoads.ToArray())
                {
                    op.framesLeft--;
                    // Progress here grows by a fixed 0.3 each frame and holds at 0.9 until the
                    // scene is loaded, whereas Unity reports the actual progress of the load.
                    op.progress = Math.Min(0.9f, op.progress + 0.3f);
                    if (op.framesLeft > 0) continue;
                    asyncLoads.Remove(op);
                    asyncApplying.Add(op);
                    pendingLevel = op.level;
                }
            }
            finally { inEndOfFrame = false; }

            if (LoadPending())
            {
                foreach (AsyncOperation op in asyncApplying) { op.progress = 1f; op.isDone = true; }
                asyncApplying.Clear();
            }
        }

        static bool LoadPending()
        {
            if (pendingLevel == null) return false;
            string level = pendingLevel;
            pendingLevel = null;
            LoadScene(level);
            return true;
        }

        static void RunPhase(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.onEnabled && mb.started) Messages.Lifecycle(mb, message);
        }

        internal static void Report(Exception ex)
        {
            Exceptions.Add(ex);
            Debug.LogError(ex.ToString());
        }

        // ---- objects ----

        internal static void Register(GameObject g) { sceneObjects.Add(g); }

        internal static IEnumerable<GameObject> Subtree(GameObject root)
        {
            yield return root;
            foreach (Transform c in root.tr.children.ToArray())
                foreach (GameObject g in Subtree(c.go)) yield return g;
        }

        internal static string PathOf(GameObject g)
        {
            string path = g.name;
            for (Transform t = g.tr.mParent; t != null; t = t.mParent) path = t.go.name + "/" + path;
            return path;
        }

        internal static List<Object> FindAll(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject g in sceneObjects)
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) found.Add(g);
                foreach (Component c in g.comps) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found;
        }

        /// <summary>The object itself, or the GameObject a component is on (null for assets such as clips).</summary>
        static GameObject GameObjectOf(Object obj) { return obj as GameObject ?? (obj as Component)?.go; }

        internal static void Keep(Object target)
        {
            GameObject g = GameObjectOf(target);
            if (g != null) g.tr.root.go.kept = true;
        }

        // ---- lifecycle ----

        internal static void Refresh(GameObject root)
        {
            if (root.isAsset || loadingDepth > 0) return;
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject g in Subtree(root))
                foreach (Component c in g.comps) if (c is MonoBehaviour mb) list.Add(mb);
            RefreshList(list.ToArray());
        }

        internal static void RefreshOne(MonoBehaviour mb)
        {
            if (mb.go == null || mb.go.isAsset || loadingDepth > 0) return;
            RefreshList(new[] { mb });
        }

        /// <summary>Awake on every one that is newly on an active object, then OnEnable / OnDisable where the
        /// enabled-and-active state changed. Leaving an active hierarchy stops the coroutines.</summary>
        static void RefreshList(MonoBehaviour[] list)
        {
            foreach (MonoBehaviour mb in list)
            {
                if (mb.destroyed || mb.awoken || mb.go.isAsset || !mb.go.activeInHierarchy) continue;
                mb.awoken = true;
                mb.awakeRunning = true;
                try { Messages.Lifecycle(mb, "Awake"); }
                finally { mb.awakeRunning = false; }
            }
            foreach (MonoBehaviour mb in list)
            {
                if (mb.destroyed || !mb.awoken || mb.awakeRunning) continue;
                bool active = mb.go.activeInHierarchy;
                bool want = active && mb.mEnabled;
                if (want && !mb.onEnabled) { mb.onEnabled = true; Messages.Lifecycle(mb, "OnEnable"); }
                else if (!want && mb.onEnabled) { mb.onEnabled = false; Messages.Lifecycle(mb, "OnDisable"); }
                if (!active) Coroutines.StopAll(mb);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (IsAsset(obj)) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static bool IsAsset(Object obj)
        {
            GameObject g = GameObjectOf(obj);
            return g != null && g.isAsset;
        }

        /// <summary>OnDisable and OnDestroy (for those that woke), then the object is gone (== null).</summary>
        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject g)
            {
                List<GameObject> tree = new List<GameObject>(Subtree(g));
                foreach (GameObject x in tree)
                    foreach (Component c in x.comps.ToArray()) if (c is MonoBehaviour mb && mb.onEnabled) { mb.onEnabled = false; Messages.Lifecycle(mb, "OnDisable"); }
                foreach (GameObject x in tree)
                    foreach (Component c in x.comps.ToArray()) if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Messages.Lifecycle(mb, "OnDestroy");
                foreach (GameObject x in tree)
                {
                    foreach (Component c in x.comps) Forget(c);
                    x.destroyed = true;
                    sceneObjects.Remove(x);
                }
                if (g.tr.mParent != null) { g.tr.mParent.children.Remove(g.tr); g.tr.mParent = null; }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    if (mb.onEnabled) { mb.onEnabled = false; Messages.Lifecycle(mb, "OnDisable"); }
                    if (mb.awoken) Messages.Lifecycle(mb, "OnDestroy");
                }
                Forget(comp);
                comp.go?.comps.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb);
            }
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = GameObjectOf(original);
            if (source == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            GameObject clone = Cloner.CloneTree(source, map, pairs);
            clone.name = source.name + "(Clone)";
            clone.tr.mLocalPosition = position ?? source.tr.position;
            clone.tr.mLocalEuler = rotation.HasValue ? rotation.Value.eulerAngles : source.tr.eulerAngles;
            foreach ((Component from, Component to) in pairs) Cloner.CopyFields(from, to, map);
            Refresh(clone);
            return original is GameObject ? clone : (Object)map[original];
        }
    }
}
