// Stand-in for the Unity engine: UnityEngine.SceneManagement. There are no scene files here: a
// scene is a builder registered by name that creates the scene's objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<string, LoadSceneMode>> pending = new List<KeyValuePair<string, LoadSceneMode>>();
        static readonly Dictionary<string, AsyncOperation> operations = new Dictionary<string, AsyncOperation>();
        internal static string sceneForNewObjects = "";

        /// <summary>Makes a scene loadable by name; build creates its objects.</summary>
        public static void Register(string name, Action build) { builders[name] = build; }

        /// <summary>The scenes loaded so far, in order (for the start's report and the tests).</summary>
        public static readonly List<string> loaded = new List<string>();

        internal static void Clear() {
            builders.Clear();
            pending.Clear();
            operations.Clear();
            loaded.Clear();
            sceneForNewObjects = "";
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) {
            pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) {
            var op = new AsyncOperation();
            operations[sceneName] = op;
            LoadScene(sceneName, mode);
            return op;
        }

        public static bool UnloadScene(string sceneName) {
            bool found = false;
            foreach(var g in EngineLoop.LiveObjects().Where(g => g.transform.parent == null && g.sceneName == sceneName).ToList()) {
                EngineLoop.DestroyNow(g);
                found = true;
            }
            return found;
        }

        /// <summary>Loads what was asked for during the last frame, at the start of this one.</summary>
        internal static void ProcessLoads() {
            var toLoad = pending.ToList();
            pending.Clear();
            foreach(var load in toLoad) {
                Action build;
                if(!builders.TryGetValue(load.Key, out build)) {
                    Debug.LogError("Scene '" + load.Key + "' couldn't be loaded because it has not been added to the build settings");
                    continue;
                }
                if(load.Value == LoadSceneMode.Single)
                    foreach(var g in EngineLoop.LiveObjects().Where(g => g.transform.parent == null).ToList())
                        EngineLoop.DestroyNow(g);
                var previous = sceneForNewObjects;
                sceneForNewObjects = load.Key;
                try {
                    EngineLoop.Build(build);
                } finally {
                    sceneForNewObjects = load.Value == LoadSceneMode.Single ? load.Key : previous;
                }
                loaded.Add(load.Key);
                AsyncOperation op;
                if(operations.TryGetValue(load.Key, out op)) {
                    operations.Remove(load.Key);
                    op.isDone = true;
                }
            }
        }
    }
}
