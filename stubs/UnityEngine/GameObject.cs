// Stand-in for the Unity engine: UnityEngine.GameObject (ordered components, activation, tags,
// the GetComponent family, messages and the Find calls).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        /// <summary>The scene of a root object; a child belongs to its root's scene.</summary>
        internal string sceneName;
        internal string scene { get { return transform.root.gameObject.sceneName; } }
        bool selfActive = true;
        /// <summary>Not yet woken (inside EngineLoop.Build) or a prefab (EngineLoop.Asset).</summary>
        internal bool dormant;

        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) {
            this.name = name;
            sceneName = SceneManagement.SceneManager.sceneForNewObjects;
            components.Add(new Transform { owner = this });
            EngineLoop.Register(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return selfActive; } }

        public bool activeInHierarchy {
            get {
                if(destroyed || !selfActive)
                    return false;
                var parent = transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>Active in the world: woken objects only (not a prefab, not a scene still being built).</summary>
        internal bool live { get { return !dormant && activeInHierarchy; } }

        public void SetActive(bool value) {
            if(value == selfActive)
                return;
            var before = Lifecycle.ActiveStates(this);
            selfActive = value;
            Lifecycle.ApplyActivation(before);
        }

        internal void SetActiveSilently(bool value) { selfActive = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type) {
            foreach(RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                foreach(var needed in req.Types())
                    if(!needed.IsAbstract && GetComponent(needed) == null)
                        AddComponent(needed);
            }
            var component = (Component)Activator.CreateInstance(type, true);
            Cloner.FillDefaults(component, 0);
            component.owner = this;
            components.Add(component);
            if(live)
                Lifecycle.Activate(component);
            return component;
        }

        public Component GetComponent(Type type) {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c));
        }

        public T GetComponent<T>() {
            foreach(var c in components)
                if(c is T t)
                    return t;
            return default(T);
        }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        internal IEnumerable<GameObject> Descendants(bool includeInactive) {
            if(!includeInactive && !activeInHierarchy)
                yield break;
            yield return this;
            foreach(var child in transform.children.ToArray())
                foreach(var g in child.gameObject.Descendants(includeInactive))
                    yield return g;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) {
            return Descendants(includeInactive).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            return Descendants(includeInactive).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        public T GetComponentInParent<T>() {
            for(var t = transform; t != null; t = t.parent)
                if(t.gameObject.activeInHierarchy) {
                    var found = t.gameObject.GetComponent<T>();
                    if(found != null)
                        return found;
                }
            return default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false) {
            var list = new List<T>();
            for(var t = transform; t != null; t = t.parent)
                if(includeInactive || t.gameObject.activeInHierarchy)
                    list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            Messages.Send(new[] { this }, methodName, value, options);
        }

        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) {
            var targets = new List<GameObject>();
            for(var t = transform; t != null; t = t.parent)
                targets.Add(t.gameObject);
            Messages.Send(targets, methodName, value, options);
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) {
            Messages.Send(Descendants(false).ToList(), methodName, value, options);
        }

        /// <summary>
        /// The name is compared whole against each object's name, so a name containing '/' finds
        /// nothing here, unlike Unity, which reads it as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) {
            return EngineLoop.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }

        public static GameObject FindWithTag(string tag) {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        /// <summary>
        /// Any tag string is accepted here: a tag that is not defined matches nothing, so this
        /// gives an empty array and FindWithTag gives null, unlike Unity, where both throw for an
        /// undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) {
            return EngineLoop.LiveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }
}
