// Stand-in for the Unity engine: UnityEngine.Transform (the hierarchy with local and world
// position, rotation and scale).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable {
        Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionField = Vector3.zero;
        Quaternion localRotationField = Quaternion.identity;
        Vector3 localScaleField = Vector3.one;

        internal Transform() { }

        public bool hasChanged { get; set; }

        void Changed() { hasChanged = true; }

        public Vector3 localPosition {
            get { return localPositionField; }
            set { localPositionField = value; Changed(); }
        }

        public Quaternion localRotation {
            get { return localRotationField; }
            set { localRotationField = value; Changed(); }
        }

        public Vector3 localScale {
            get { return localScaleField; }
            set { localScaleField = value; Changed(); }
        }

        public Vector3 localEulerAngles {
            get { return localRotationField.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Matrix4x4 localToWorldMatrix {
            get {
                var local = Matrix4x4.TRS(localPositionField, localRotationField, localScaleField);
                return parentField == null ? local : parentField.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 position {
            get { return parentField == null ? localPositionField : parentField.localToWorldMatrix.MultiplyPoint3x4(localPositionField); }
            set { localPosition = parentField == null ? value : parentField.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }

        public Quaternion rotation {
            get { return parentField == null ? localRotationField : parentField.rotation * localRotationField; }
            set { localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        public Vector3 eulerAngles {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// Scales are multiplied axis by axis up the chain, ignoring any parent's rotation; Unity
        /// derives lossyScale from the full world matrix, so the two can differ under a rotated
        /// parent with non-uniform scale.
        /// </summary>
        public Vector3 lossyScale {
            get {
                var s = localScaleField;
                return parentField == null ? s : Vector3.Scale(parentField.lossyScale, s);
            }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Transform parent {
            get { return parentField; }
            set { SetParent(value, true); }
        }

        public Transform root {
            get {
                var t = this;
                while(t.parentField != null)
                    t = t.parentField;
                return t;
            }
        }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays) {
            if(newParent == parentField)
                return;
            var before = Lifecycle.ActiveStates(gameObject);
            var worldPosition = position;
            var worldRotation = rotation;
            var worldScale = lossyScale;
            gameObject.sceneName = root.gameObject.sceneName;
            if(parentField != null)
                parentField.children.Remove(this);
            parentField = newParent;
            if(newParent != null)
                newParent.children.Add(this);
            if(worldPositionStays) {
                position = worldPosition;
                rotation = worldRotation;
                var parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            Changed();
            Lifecycle.ApplyActivation(before);
        }

        static float Divide(float a, float b) { return b == 0f ? a : a / b; }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// Iterates a copy of the child list, so a child that is detached or destroyed during the
        /// loop is still visited; Unity's enumerator reads the live children by index instead.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public Transform Find(string path) {
            Transform current = this;
            foreach(var part in path.Split('/')) {
                current = current.children.FirstOrDefault(c => c.name == part);
                if(current == null)
                    return null;
            }
            return current;
        }

        public bool IsChildOf(Transform other) {
            for(var t = this; t != null; t = t.parentField)
                if(t == other)
                    return true;
            return false;
        }

        /// <summary>
        /// A transform with no parent always gives 0 in this stub, unlike Unity, which returns its
        /// index among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() { return parentField == null ? 0 : parentField.children.IndexOf(this); }

        internal void DetachForDestroy() {
            if(parentField != null)
                parentField.children.Remove(this);
            parentField = null;
        }

        public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
        public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
        public Vector3 TransformVector(Vector3 v) { return localToWorldMatrix.MultiplyVector(v); }
        public Vector3 InverseTransformVector(Vector3 v) { return worldToLocalMatrix.MultiplyVector(v); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }

        public void Rotate(Vector3 eulers, Space relativeTo) {
            var q = Quaternion.Euler(eulers);
            if(relativeTo == Space.Self)
                localRotation = localRotationField * q;
            else
                rotation = q * rotation;
        }

        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

        public void Rotate(Vector3 axis, float angle, Space relativeTo) {
            if(relativeTo == Space.Self)
                localRotation = localRotationField * Quaternion.AngleAxis(angle, axis);
            else
                rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle) {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo) {
            position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
        }

        public void LookAt(Vector3 worldPosition) {
            var dir = worldPosition - position;
            if(dir.sqrMagnitude > 0f)
                rotation = Quaternion.LookRotation(dir, Vector3.up);
        }
    }
}
