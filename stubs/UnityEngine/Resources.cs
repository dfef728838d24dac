// Stand-in for the Unity engine: UnityEngine.Resources, a registry of assets by path that the
// start program and the tests fill (there are no asset files here).
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public static class Resources {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Makes asset loadable at path (a prefab from EngineLoop.Asset, a texture, a clip...).</summary>
        public static void Register(string path, Object asset) { assets[path] = asset; asset.asset = true; }

        internal static void Clear() { assets.Clear(); }

        public static Object Load(string path) {
            Object asset;
            return path != null && assets.TryGetValue(path, out asset) && asset ? asset : null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        public static Object Load(string path, Type type) {
            var asset = Load(path);
            return asset != null && type.IsInstanceOfType(asset) ? asset : null;
        }

        public static AsyncOperation UnloadUnusedAssets() {
            var op = new AsyncOperation();
            EngineLoop.Later(() => op.isDone = true);
            return op;
        }
    }
}
