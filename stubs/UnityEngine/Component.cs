// Stand-in for the Unity engine: UnityEngine.Component, Behaviour and MonoBehaviour (lifecycle,
// coroutines, Invoke, messages).
using System;
using System.Collections;

namespace UnityEngine {
    public class Component : Object {
        internal GameObject owner;

        /// <summary>
        /// There is no destroyed check here, so after Destroy a component still returns its
        /// GameObject, whereas Unity throws MissingReferenceException on a destroyed component.
        /// </summary>
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }

        internal override string GetName() { return owner.name; }
        internal override void SetName(string value) { owner.name = value; }

        public string tag {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        /// <summary>
        /// This is a plain string comparison, so a tag that is not defined just gives false here,
        /// where Unity reports an error for it.
        /// </summary>
        public bool CompareTag(string t) { return owner.tag == t; }

        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return owner.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { owner.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName) { owner.SendMessageUpwards(methodName); }
        public void SendMessageUpwards(string methodName, object value) { owner.SendMessageUpwards(methodName, value); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { owner.SendMessageUpwards(methodName, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { owner.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object value) { owner.BroadcastMessage(methodName, value); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { owner.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { owner.BroadcastMessage(methodName, value, options); }

        /// <summary>Work the engine does for a built-in component each frame (animation clocks).</summary>
        internal virtual void EngineFrame(float deltaTime) { }
    }

    public class Behaviour : Component {
        bool enabledField = true;

        public bool enabled {
            get { return enabledField; }
            set {
                if(value == enabledField)
                    return;
                enabledField = value;
                if(this is MonoBehaviour mb && mb.awoken && gameObject.live) {
                    if(value)
                        Lifecycle.Enable(mb);
                    else
                        Lifecycle.Disable(mb);
                }
            }
        }

        public bool isActiveAndEnabled { get { return enabledField && owner != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken;
        internal bool started;
        internal bool enableDelivered;

        public Coroutine StartCoroutine(IEnumerator routine) {
            return EngineLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value) {
            var routine = Messages.InvokeForCoroutine(this, methodName, value);
            return routine == null ? null : EngineLoop.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, c => c.methodName == methodName); }
        public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutines(this, c => c.routine == routine); }
        public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutines(this, c => c == routine); }
        public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { EngineLoop.CancelInvokes(this, null); }
        public void CancelInvoke(string methodName) { EngineLoop.CancelInvokes(this, methodName); }
        public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
