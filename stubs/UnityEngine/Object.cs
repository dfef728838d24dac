// Stand-in for the Unity engine: UnityEngine.Object (identity, the destroyed-equals-null rule,
// Destroy, Instantiate, FindObjectOfType).
using System;
using System.Linq;

namespace UnityEngine {
    public class Object {
        static int nextInstanceId;
        int instanceId = ++nextInstanceId;
        string objectName;
        internal bool destroyed;
        /// <summary>Made inside EngineLoop.Asset or held by Resources: Destroy leaves it alone.</summary>
        internal bool asset = EngineLoop.MakingAsset;

        public string name {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return objectName; }
        internal virtual void SetName(string value) { objectName = value; }

        public int GetInstanceID() { return instanceId; }

        public override string ToString() {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other) {
            var o = other as Object;
            if(other != null && (object)o == null)
                return false;
            return this == o;
        }

        public override int GetHashCode() { return instanceId; }

        static bool IsNull(Object o) {
            return (object)o == null || o.destroyed;
        }

        public static bool operator ==(Object a, Object b) {
            bool an = IsNull(a), bn = IsNull(b);
            if(an || bn)
                return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t) {
            if(IsNull(obj) || obj.asset)
                return;
            EngineLoop.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) {
            if(!IsNull(obj) && obj.asset)
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
            else if(!IsNull(obj))
                EngineLoop.DestroyNow(obj);
        }

        public static Object Instantiate(Object original) {
            return Cloner.Clone(original, null, null);
        }

        public static T Instantiate<T>(T original) where T : Object {
            return (T)Cloner.Clone(original, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            return (T)Cloner.Clone(original, position, rotation);
        }

        public static Object FindObjectOfType(Type type) {
            return EngineLoop.LiveObjects()
                .Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components)
                .FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public static T[] FindObjectsOfType<T>() where T : Object {
            return EngineLoop.LiveObjects()
                .Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components)
                .OfType<T>()
                .Where(c => !c.destroyed)
                .ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object {
            return FindObjectOfType(typeof(T)) as T;
        }

        /// <summary>Called on the copy right after Instantiate copied the fields (assets only).</summary>
        internal virtual Object CloneAsset() {
            var copy = (Object)MemberwiseClone();
            copy.ResetIdentity();
            copy.objectName = objectName + "(Clone)";
            return copy;
        }

        internal void ResetIdentity() {
            instanceId = ++nextInstanceId;
            destroyed = false;
            asset = EngineLoop.MakingAsset;
        }
    }
}
