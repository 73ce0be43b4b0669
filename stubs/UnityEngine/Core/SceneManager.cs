// Stand-in for Unity's UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode): scenes are
// builders registered by the host. LoadScene takes effect at the next frame: the objects not kept
// by DontDestroyOnLoad are destroyed, the builder creates the new objects (no messages while it
// runs), then they get Awake/OnEnable, then sceneLoaded is raised; Start comes before their first
// Update.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData
    {
        internal string name, path;
        internal int buildIndex = -1;
        internal bool loaded;
        internal Action build;
    }

    public struct Scene
    {
        private readonly SceneData data;

        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data?.name; } }
        public string path { get { return data?.path; } }
        public int buildIndex { get { return data?.buildIndex ?? -1; } }
        public bool IsValid() { return data != null && data != SceneManager.prefabs; }

        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public override bool Equals(object other) { return other is Scene s && s.data == data; }
        public override int GetHashCode() { return data?.GetHashCode() ?? 0; }
    }

    public static class SceneManager
    {
        internal static readonly SceneData persistent = new SceneData { name = "DontDestroyOnLoad", path = "", loaded = true };
        internal static readonly SceneData prefabs = new SceneData { name = "", path = "" };
        internal static SceneData active = Untitled();
        private static readonly List<SceneData> registered = new List<SceneData>();
        private static SceneData pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        private static SceneData Untitled() { return new SceneData { name = "", path = "", loaded = true }; }

        // Host API: "Assets/Scenes/MainMenu.unity" is named "MainMenu"; build indices follow the
        // registration order.
        public static void AddSceneBuilder(string path, Action build)
        {
            registered.Add(new SceneData { path = path, name = Path.GetFileNameWithoutExtension(path), buildIndex = registered.Count, build = build });
        }


        public static void LoadScene(string sceneName)
        {
            SceneData scene = registered.Find(s => s.path == sceneName || s.name == sceneName);
            if (scene == null) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            else pending = scene;
        }

        internal static void LoadPending()
        {
            if (pending == null) return;
            SceneData old = active, scene = pending;
            pending = null;
            foreach (Transform root in Engine.roots.ToArray()) if (root.gameObject.home == old) Engine.DestroyNow(root.gameObject);
            old.loaded = false;
            active = new SceneData { name = scene.name, path = scene.path, buildIndex = scene.buildIndex, loaded = true };
            Engine.hold++;
            try { scene.build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { Engine.hold--; }
            foreach (Transform root in Engine.roots.ToArray()) Engine.Refresh(root.gameObject);
            // Only sceneLoaded is raised here. Unity's SceneManager, on a single-mode load, also
            // raises sceneUnloaded for the old scene and activeSceneChanged, and this stub has
            // neither event.
            if (sceneLoaded == null) return;
            foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
            {
                try { handler(new Scene(active), LoadSceneMode.Single); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Reset()
        {
            registered.Clear();
            pending = null;
            active = Untitled();
            sceneLoaded = null;
        }
    }
}
