// Stand-in for Unity's engine (UnityEngine.SceneManagement): not Unity itself. Scene files are not read: the host
// registers a set-up action under each scene's name, and loading a scene runs it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Each load request is queued with a frame stamp and carried out from the engine's per-frame
    /// hook once the frame count passes that stamp. LoadScene stamps one frame back, so it runs at
    /// the current frame's end; LoadSceneAsync runs at the next frame's end. A Single load destroys
    /// every root object not kept alive and drops all loaded scenes. During the set-up the new
    /// scene is made active, so the objects it creates belong to it. An engine reset starts again
    /// from one unnamed first scene.
    /// </summary>
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal SceneManager.Loaded m_Data;
        internal Scene(SceneManager.Loaded data) { m_Data = data; }
        public string name => m_Data?.name;
        public bool isLoaded => m_Data != null && m_Data.loaded;
    }

    public static class SceneManager
    {
        internal sealed class Loaded { public string name; public bool loaded = true; }

        static readonly Dictionary<string, Action> s_SetUps = new Dictionary<string, Action>();
        static readonly List<Loaded> s_Loaded = new List<Loaded>();
        static readonly List<(string name, LoadSceneMode mode, int frame, AsyncOperation op)> s_Pending = new List<(string, LoadSceneMode, int, AsyncOperation)>();

        static SceneManager()
        {
            Engine.FrameHooks += RunPending;
            Engine.ResetHooks += Start;
            Start();
        }

        /// <summary>The player's first scene, holding what is made before any scene is loaded.</summary>
        static void Start()
        {
            s_Loaded.Clear(); s_Pending.Clear();
            var first = new Loaded { name = "" };
            s_Loaded.Add(first);
            Engine.s_ActiveScene = first;
        }

        /// <summary>Host: the set-up that builds the scene of that name (it creates the scene's objects).</summary>
        public static void Register(string sceneName, Action setUp) { s_SetUps[sceneName] = setUp; }

        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => new Scene((Loaded)Engine.s_ActiveScene);
        public static Scene GetSceneByName(string name) => new Scene(s_Loaded.FirstOrDefault(s => s.name == name));
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            SetActive(scene.m_Data);
            return true;
        }
        static void SetActive(Loaded s)
        {
            var old = (Loaded)Engine.s_ActiveScene;
            if (old == s) return;
            Engine.s_ActiveScene = s;
            activeSceneChanged?.Invoke(new Scene(old), new Scene(s));
        }

        /// <summary>The scene is built at the end of the current frame (or of the next one, when called between frames).</summary>
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (Known(sceneName)) s_Pending.Add((sceneName, mode, Time.frameCount - 1, null));
        }
        /// <summary>The scene is built at the end of the next frame; the operation is done from then on.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Known(sceneName)) return null;
            var op = new AsyncOperation();
            s_Pending.Add((sceneName, mode, Time.frameCount, op));
            return op;
        }

        static bool Known(string name)
        {
            if (name != null && s_SetUps.ContainsKey(name)) return true;
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return false;
        }

        static void RunPending()
        {
            foreach (var p in s_Pending.ToList())
                if (Time.frameCount > p.frame)
                {
                    s_Pending.Remove(p);
                    Load(p.name, p.mode);
                    p.op?.Complete();
                }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Engine.Roots())
                    if (!go.m_DontDestroy) Engine.DestroyNow(go);
                foreach (Loaded s in s_Loaded) s.loaded = false;
                s_Loaded.Clear();
            }
            var scene = new Loaded { name = name };
            s_Loaded.Add(scene);
            object active = Engine.s_ActiveScene;
            Engine.s_ActiveScene = scene;
            try { s_SetUps[name](); }
            finally
            {
                Engine.s_ActiveScene = active;
                if (mode == LoadSceneMode.Single) SetActive(scene);
            }
        }

        [Obsolete] public static bool UnloadScene(string sceneName) { return UnloadScene(GetSceneByName(sceneName)); }
        [Obsolete] public static bool UnloadScene(Scene scene)
        {
            Loaded s = scene.m_Data;
            if (s == null || !s.loaded || s_Loaded.Count < 2) return false;
            foreach (GameObject go in Engine.Roots()) if (go.m_Scene == s && !go.m_DontDestroy) Engine.DestroyNow(go);
            s.loaded = false;
            s_Loaded.Remove(s);
            if (Engine.s_ActiveScene == s) SetActive(s_Loaded[0]);
            return true;
        }
    }
}
