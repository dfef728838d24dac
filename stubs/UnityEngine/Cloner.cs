// Stand-in for the Unity engine: Object.Instantiate. A GameObject is copied with its whole
// hierarchy and every component; the fields the engine serializes (public or [SerializeField],
// of serializable types) are copied, references into the copied hierarchy point at the copies,
// and the copy wakes (Awake, OnEnable) before Instantiate returns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    static class Cloner {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
            if(original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if(source == null)
                return original.CloneAsset();

            var map = new Dictionary<Object, Object>();
            List<GameObject> created;
            var root = EngineLoop.MakeDormant(() => CopyHierarchy(source, null, map), out created);
            root.name = source.name + "(Clone)";
            root.transform.localPosition = position ?? source.transform.position;
            root.transform.localRotation = rotation ?? source.transform.rotation;
            root.transform.localScale = source.transform.localScale;
            foreach(var pair in map)
                if(pair.Key is Component c && c.GetType() != typeof(Transform))
                    CopyFields(c, pair.Value, map, 0);
            if(!EngineLoop.Dormant)
                EngineLoop.Wake(created);
            return original is GameObject ? root : map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map) {
            var copy = new GameObject(source.name);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.SetActiveSilently(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach(var c in source.components.Skip(1)) {
                var component = (Component)Activator.CreateInstance(c.GetType(), true);
                component.owner = copy;
                copy.components.Add(component);
                if(c is Behaviour b)
                    ((Behaviour)component).enabled = b.enabled;
                map[c] = component;
            }
            if(parent != null) {
                copy.transform.SetParent(parent, false);
                copy.transform.localPosition = source.transform.localPosition;
                copy.transform.localRotation = source.transform.localRotation;
                copy.transform.localScale = source.transform.localScale;
            }
            foreach(var child in source.transform.children.ToList())
                CopyHierarchy(child.gameObject, copy.transform, map);
            return copy;
        }

        static bool Serialized(FieldInfo f) {
            if(f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType);
        }

        static bool Serializable(Type t) {
            if(t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if(t.IsArray)
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Serializable(t.GetGenericArguments()[0]);
            if(t.IsValueType)
                return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
            return !t.IsAbstract && !t.IsInterface && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>As the engine's deserializer does, serialized strings, arrays, lists and
        /// serializable classes are never left null on a component.</summary>
        internal static void FillDefaults(object target, int depth) {
            if(depth > 7)
                return;
            for(var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
                foreach(var f in t.GetFields(Fields)) {
                    if(!Serialized(f) || typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsValueType)
                        continue;
                    var value = f.GetValue(target);
                    if(value == null) {
                        if(f.FieldType == typeof(string))
                            value = "";
                        else if(f.FieldType.IsArray)
                            value = Array.CreateInstance(f.FieldType.GetElementType(), 0);
                        else if(f.FieldType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                            value = Activator.CreateInstance(f.FieldType, true);
                        else
                            continue;
                        f.SetValue(target, value);
                    }
                    if(!(value is string) && !(value is IEnumerable))
                        FillDefaults(value, depth + 1);
                }
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth) {
            for(var t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
                foreach(var f in t.GetFields(Fields))
                    if(Serialized(f))
                        f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, depth));
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth) {
            if(value == null)
                return null;
            if(value is Object o) {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if(type.IsPrimitive || type.IsEnum || value is string)
                return value;
            // Past depth 7, arrays, lists and serializable classes are copied as null here, which
            // cuts nesting off sooner than Unity's serialization depth limit of ten.
            if(depth > 7)
                return null;
            if(value is Array array) {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for(int i = 0; i < array.Length; ++i)
                    copy.SetValue(CopyValue(array.GetValue(i), type.GetElementType(), map, depth + 1), i);
                return copy;
            }
            if(value is IList list && type.IsGenericType) {
                var element = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach(var item in list)
                    copy.Add(CopyValue(item, element, map, depth + 1));
                return copy;
            }
            if(type.IsValueType && type.Namespace == "UnityEngine")
                return value;
            var target = type.IsValueType ? value : Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, target, map, depth + 1);
            return target;
        }
    }
}
