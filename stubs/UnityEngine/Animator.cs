// Stand-in for the Unity engine: UnityEngine.Animator, only as src/RandomDeformator.cs uses it
// (named layers with weights, float parameters; nothing is animated).
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class Animator : Behaviour {
        /// <summary>Stand-in only: the controller's layer names (Unity reads them from the
        /// controller asset). One "Base Layer" by default.</summary>
        public string[] layerNames = { "Base Layer" };

        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public int layerCount { get { return layerNames == null ? 0 : layerNames.Length; } }

        public string GetLayerName(int layerIndex) { return layerNames[layerIndex]; }

        /// <summary>The base layer weighs 1, the others 0, until set.</summary>
        public float GetLayerWeight(int layerIndex) {
            float weight;
            return layerWeights.TryGetValue(layerIndex, out weight) ? weight : (layerIndex == 0 ? 1f : 0f);
        }

        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }

        public float GetFloat(string name) {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
    }
}
