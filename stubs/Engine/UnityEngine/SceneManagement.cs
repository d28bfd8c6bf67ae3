// Stand-in for the engine's UnityEngine.SceneManagement: no scene file is read. A load is carried out at the start of the
// next frame: a single-mode load destroys the scene objects not kept by DontDestroyOnLoad, then the scene events are raised
// (the start program and the game's classes create the objects a scene would hold).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal int handle;
        public string name { get { return SceneManager.NameOf(handle); } }
        public int buildIndex { get { return handle - 1; } }
        public bool isLoaded { get { return SceneManager.IsLoaded(handle); } }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        // Scene names by build index: a name not seen before gets the next index (the first scene is "Main").
        static readonly List<string> names = new List<string>();
        static readonly List<int> loaded = new List<int>();
        static readonly List<KeyValuePair<int, LoadSceneMode>> pending = new List<KeyValuePair<int, LoadSceneMode>>();
        static int active;

        internal static string NameOf(int h) { return h > 0 && h <= names.Count ? names[h - 1] : null; }
        internal static bool IsLoaded(int h) { return loaded.Contains(h); }

        static int HandleOf(string name)
        {
            int i = names.IndexOf(name);
            if (i < 0) { names.Add(name); i = names.Count - 1; }
            return i + 1;
        }
        public static Scene GetActiveScene()
        {
            if (active == 0) { active = HandleOf("Main"); loaded.Add(active); }
            return new Scene { handle = active };
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { pending.Add(new KeyValuePair<int, LoadSceneMode>(HandleOf(sceneName), mode)); }

        // Objects are not tied to additive scenes here, so unloading destroys nothing; it raises the event.
        public static bool UnloadScene(string sceneName)
        {
            int h = names.IndexOf(sceneName) + 1;
            if (!loaded.Contains(h)) return false;
            loaded.Remove(h);
            sceneUnloaded?.Invoke(new Scene { handle = h });
            if (active == h && loaded.Count > 0) SetActive(loaded[0]);
            return true;
        }

        static void SetActive(int h)
        {
            Scene old = GetActiveScene();
            active = h;
            if (old.handle != h) activeSceneChanged?.Invoke(old, new Scene { handle = h });
        }

        // Called by the frame loop at the start of a frame.
        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var p = pending[0];
                pending.RemoveAt(0);
                GetActiveScene();
                if (p.Value == LoadSceneMode.Single)
                {
                    foreach (GameObject go in new List<GameObject>(EngineLoop.SceneObjects()))
                        if (go.tr.parentT == null && !go.dontDestroyOnLoad) Object.DestroyImmediate(go);
                    foreach (int h in loaded.ToArray()) if (h != p.Key) { loaded.Remove(h); sceneUnloaded?.Invoke(new Scene { handle = h }); }
                    Time.LevelLoaded();
                }
                if (!loaded.Contains(p.Key)) loaded.Add(p.Key);
                if (p.Value == LoadSceneMode.Single) SetActive(p.Key);
                sceneLoaded?.Invoke(new Scene { handle = p.Key }, p.Value);
            }
        }

        internal static void Reset() { pending.Clear(); loaded.Clear(); active = 0; }
    }
}
