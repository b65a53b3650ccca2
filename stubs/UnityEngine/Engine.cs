// Stand-in for Unity's engine: the player loop that a host or a test drives, frame by frame. Not Unity itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Plays the engine's part: keeps every live object, runs the life cycle (Awake, OnEnable, Start, Update,
    /// LateUpdate, OnDisable, OnDestroy), coroutines, Invoke and deferred Destroy. A host or test calls
    /// <see cref="Step"/> once per frame.
    /// </summary>
    public static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<(float time, Action action)> s_Scheduled = new List<(float, Action)>();
        static int s_Suspend;

        /// <summary>Called once per frame after LateUpdate, before deferred destruction (scenes, animation, sound use it).</summary>
        public static event Action FrameHooks;
        /// <summary>The scene new objects are put in; kept by the scene manager.</summary>
        internal static object s_ActiveScene;

        /// <summary>Folder of Application.persistentDataPath: setting UNITY_PERSISTENT_DATA_PATH, else a folder under the user's home.</summary>
        public static string PersistentDataPath =
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "unity-standin");

        /// <summary>File of PlayerPrefs, apart from the persistent folder as Unity's player keeps it: setting
        /// UNITY_PLAYER_PREFS_PATH, else the persistent folder's path followed by ".playerprefs.json".</summary>
        public static string PlayerPrefsPath =
            Environment.GetEnvironmentVariable("UNITY_PLAYER_PREFS_PATH") ?? PersistentDataPath.TrimEnd('/', '\\') + ".playerprefs.json";

        /// <summary>Root of Resources.Load: setting UNITY_RESOURCES_PATH, else the nearest Assets/Resources above the working or program folder.</summary>
        public static string ResourcesPath = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH") ?? FindResources();

        static string FindResources()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, "Assets", "Resources");
                    if (Directory.Exists(p)) return p;
                }
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources");
        }

        internal static void Register(GameObject go) { go.m_Scene = s_ActiveScene; s_Objects.Add(go); }
        /// <summary>Takes an object tree out of the scene as an asset (a prefab that Instantiate copies).</summary>
        internal static void MakeAsset(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendants()) { t.gameObject.m_Asset = true; s_Objects.Remove(t.gameObject); }
        }
        internal static IEnumerable<GameObject> AllObjects() { return s_Objects.Where(g => !g.m_Destroyed).ToList(); }
        internal static IEnumerable<GameObject> Roots() { return s_Objects.Where(g => !g.m_Destroyed && g.transform.parent == null).ToList(); }
        /// <summary>The live root objects, in creation order.</summary>
        public static GameObject[] RootObjects() { return Roots().ToArray(); }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in s_Objects.ToList())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_Components.ToList())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled || !(c is MonoBehaviour))) yield return c;
            }
        }

        internal static Component CreateComponent(Type type)
        {
            if (type.IsAbstract) throw new ArgumentException("Cannot add abstract component " + type);
            return (Component)Activator.CreateInstance(type, true);
        }

        // ---- life cycle ----

        internal static void OnComponentAdded(Component c)
        {
            if (s_Suspend > 0 || c.gameObject.m_Asset || !c.gameObject.activeInHierarchy) return;
            Awaken(c);
        }

        static void Awaken(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awakened)
            {
                c.m_Awakened = true;
                if (c is MonoBehaviour) Reflect.Call(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.m_EnabledCalled && !c.m_Destroyed && c.gameObject.activeInHierarchy)
            {
                c.m_EnabledCalled = true;
                if (c is MonoBehaviour) Reflect.Call(c, "OnEnable");
            }
        }

        static void Disable(Component c)
        {
            if (!c.m_EnabledCalled) return;
            c.m_EnabledCalled = false;
            if (c is MonoBehaviour) Reflect.Call(c, "OnDisable");
        }

        internal static void OnActiveChanged(GameObject go, bool active)
        {
            if (s_Suspend > 0) return;
            foreach (Transform t in go.transform.SelfAndDescendants().ToList())
            {
                GameObject g = t.gameObject;
                if (g.activeInHierarchy != active) continue;
                foreach (Component c in g.m_Components.ToList())
                {
                    if (active) Awaken(c);
                    else
                    {
                        Disable(c);
                        if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    }
                }
            }
        }

        internal static void OnEnabledChanged(Behaviour b, bool enabled)
        {
            if (enabled) Awaken(b); else Disable(b);
        }

        /// <summary>Builds a tree without running Awake; <see cref="EndBuild"/> then wakes it as one piece.</summary>
        internal static void BeginBuild() { s_Suspend++; }
        internal static void EndBuild(GameObject root)
        {
            s_Suspend--;
            if (s_Suspend == 0 && root.activeInHierarchy) OnActiveChanged(root, true);
        }

        // ---- destruction ----

        internal static void Schedule(float time, Action action) { s_Scheduled.Add((time, action)); }
        internal static void QueueDestroy(Object obj) { if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform t in go.transform.SelfAndDescendants().Reverse().ToList())
                {
                    foreach (Component c in t.gameObject.m_Components.ToList()) DestroyComponent(c);
                    t.gameObject.m_Destroyed = true;
                }
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                foreach (Transform t in go.transform.SelfAndDescendants().ToList()) s_Objects.Remove(t.gameObject);
            }
            else if (obj is Transform tr) DestroyNow(tr.gameObject);
            else if (obj is Component c) { DestroyComponent(c); c.gameObject.m_Components.Remove(c); }
            else obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            Disable(c);
            if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
            if (c.m_Awakened && c is MonoBehaviour) Reflect.Call(c, "OnDestroy");
            c.m_Destroyed = true;
        }

        // ---- the frame ----

        internal sealed class Invocation
        {
            public readonly MonoBehaviour target; public readonly string method; public readonly float due;
            public Invocation(MonoBehaviour target, string method, float due) { this.target = target; this.method = method; this.due = due; }
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects.ToList())
                if (!go.m_Destroyed && go.activeInHierarchy)
                    foreach (Component c in go.m_Components) if (c is MonoBehaviour mb && !mb.m_Destroyed) list.Add(mb);
            return list;
        }

        static void Safely(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); if (ThrowExceptions) throw; }
        }

        /// <summary>When true (tests), an exception in a script stops the frame; otherwise it is logged as Unity does.</summary>
        public static bool ThrowExceptions;

        /// <summary>Runs one frame of the given length in seconds.</summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);

            foreach (var s in s_Scheduled.Where(x => x.time <= Time.time).ToList()) { s_Scheduled.Remove(s); Safely(s.action); }

            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.m_Started && mb.isActiveAndEnabled)
                {
                    mb.m_Started = true;
                    Safely(() => { if (Reflect.Call(mb, "Start") is System.Collections.IEnumerator e) mb.StartCoroutine(e); });
                }
            foreach (MonoBehaviour mb in Behaviours()) if (mb.m_Started && mb.isActiveAndEnabled) Safely(() => Reflect.Call(mb, "FixedUpdate"));
            foreach (MonoBehaviour mb in Behaviours()) if (mb.m_Started && mb.isActiveAndEnabled) Safely(() => Reflect.Call(mb, "Update"));

            foreach (GameObject go in s_Objects.ToList())
                foreach (Component c in go.m_Components.ToList())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed)
                        foreach (Invocation inv in mb.m_Invokes.Where(i => i.due <= Time.time).ToList())
                        {
                            mb.m_Invokes.Remove(inv);
                            var m = Reflect.FindMethod(mb.GetType(), inv.method, null);
                            if (m != null) Safely(() => Reflect.Invoke(m, mb, new object[0]));
                        }

            RunCoroutines(false);
            foreach (MonoBehaviour mb in Behaviours()) if (mb.m_Started && mb.isActiveAndEnabled) Safely(() => Reflect.Call(mb, "LateUpdate"));
            Safely(() => FrameHooks?.Invoke());
            RunCoroutines(true);

            foreach (Object o in s_DestroyQueue.ToList()) { s_DestroyQueue.Remove(o); Safely(() => DestroyNow(o)); }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (MonoBehaviour mb in Behaviours())
                foreach (Coroutine co in mb.m_Coroutines.ToList())
                    if (co.IsReady(endOfFrame) && mb.gameObject.activeInHierarchy) Safely(co.Step);
        }

        /// <summary>Runs frames until the given number of seconds of game time has passed.</summary>
        public static void Run(float seconds, float step = 1f / 30f)
        {
            float end = Time.time + seconds;
            do Step(step); while (Time.time < end - 1e-5f);
        }

        /// <summary>Destroys every object and restarts time (a fresh player, for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in Roots()) DestroyNow(go);
            s_Objects.Clear(); s_DestroyQueue.Clear(); s_Scheduled.Clear();
            Time.Reset();
            PlayerPrefs.Forget();
            ResetHooks?.Invoke();
        }
        /// <summary>Other parts of the stand-in clear their state here on <see cref="Reset"/>.</summary>
        public static event Action ResetHooks;
    }
}
