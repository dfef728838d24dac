// Stand-in for the Unity engine: how the engine finds and calls script methods by name (message
// methods such as Awake and Update, SendMessage and its family, Invoke, StartCoroutine by name),
// and the activation rules that call Awake, OnEnable and OnDisable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    static class Messages {
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<(Type, string), MethodInfo[][]> levels = new Dictionary<(Type, string), MethodInfo[][]>();

        /// <summary>The methods of that name, by declaring type, most derived first.</summary>
        static MethodInfo[][] Levels(Type type, string name) {
            if(!levels.TryGetValue((type, name), out var found)) {
                var list = new List<MethodInfo[]>();
                for(var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    var here = t.GetMethods(Declared).Where(m => m.Name == name).ToArray();
                    if(here.Length > 0)
                        list.Add(here);
                }
                levels[(type, name)] = found = list.ToArray();
            }
            return found;
        }

        /// <summary>A method taking nothing, or one argument that fits value.</summary>
        static MethodInfo Pick(MethodInfo[] methods, object value, bool hasValue, out object[] args) {
            args = null;
            if(hasValue) {
                var one = methods.Where(m => m.GetParameters().Length == 1).ToArray();
                var fit = value == null
                    ? one.FirstOrDefault(m => !m.GetParameters()[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(m.GetParameters()[0].ParameterType) != null)
                    : one.FirstOrDefault(m => m.GetParameters()[0].ParameterType == value.GetType())
                      ?? one.FirstOrDefault(m => m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
                if(fit != null) {
                    args = new[] { value };
                    return fit;
                }
            }
            var none = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
            if(none != null) {
                args = new object[0];
                return none;
            }
            if(!hasValue) {
                var optional = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].IsOptional);
                if(optional != null) {
                    args = new[] { optional.GetParameters()[0].DefaultValue };
                    return optional;
                }
            }
            return null;
        }

        static MethodInfo Find(Type type, string name, object value, bool hasValue, out object[] args) {
            args = null;
            foreach(var level in Levels(type, name)) {
                var m = Pick(level, value, hasValue, out args);
                if(m != null)
                    return m;
            }
            return null;
        }

        internal static object Call(MonoBehaviour target, MethodInfo method, object[] args) {
            try {
                return method.Invoke(target, args);
            } catch(TargetInvocationException e) {
                Debug.LogException(e.InnerException);
            } catch(Exception e) {
                Debug.LogException(e);
            }
            return null;
        }

        /// <summary>Calls the most derived declaration of a message method taking nothing; an
        /// IEnumerator Start runs as a coroutine.</summary>
        internal static void CallLifecycle(MonoBehaviour target, string name) {
            var levelsFound = Levels(target.GetType(), name);
            if(levelsFound.Length == 0)
                return;
            var method = levelsFound[0].FirstOrDefault(m => m.GetParameters().Length == 0);
            if(method == null)
                return;
            var result = Call(target, method, new object[0]);
            if(result is IEnumerator routine)
                EngineLoop.StartCoroutine(target, routine, null);
        }

        internal static bool Has(Type type, string name) { return Levels(type, name).Length > 0; }

        internal static bool CallByName(MonoBehaviour target, string name, object value, bool hasValue) {
            var method = Find(target.GetType(), name, value, hasValue, out var args);
            if(method == null)
                return false;
            Call(target, method, args);
            return true;
        }

        internal static IEnumerator InvokeForCoroutine(MonoBehaviour target, string name, object value) {
            var method = Find(target.GetType(), name, value, value != null, out var args);
            if(method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType)) {
                Debug.LogError("Coroutine '" + name + "' couldn't be started!");
                return null;
            }
            return Call(target, method, args) as IEnumerator;
        }

        internal static void Send(IEnumerable<GameObject> targets, string name, object value, SendMessageOptions options) {
            bool received = false;
            foreach(var go in targets.ToList()) {
                if(!go.live)
                    continue;
                foreach(var mb in go.components.OfType<MonoBehaviour>().ToList())
                    if(!mb.destroyed && CallByName(mb, name, value, value != null))
                        received = true;
            }
            if(!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }
    }

    static class Lifecycle {
        internal static List<KeyValuePair<GameObject, bool>> ActiveStates(GameObject root) {
            return root.Descendants(true).Select(g => new KeyValuePair<GameObject, bool>(g, g.live)).ToList();
        }

        internal static void ApplyActivation(List<KeyValuePair<GameObject, bool>> before) {
            foreach(var pair in before) {
                var go = pair.Key;
                bool now = go.live;
                if(now == pair.Value || go.destroyed)
                    continue;
                foreach(var c in go.components.ToList()) {
                    if(now) {
                        if(go.live)
                            Activate(c);
                    } else if(c is MonoBehaviour mb) {
                        Disable(mb);
                        EngineLoop.StopCoroutines(mb, r => true);
                    }
                }
            }
        }

        static void CallLifecycle(MonoBehaviour mb, string name) { Messages.CallLifecycle(mb, name); }

        internal static void Activate(Component c) {
            var mb = c as MonoBehaviour;
            if(mb == null || mb.destroyed)
                return;
            if(!mb.awoken) {
                mb.awoken = true;
                CallLifecycle(mb, "Awake");
            }
            if(mb.enabled && mb.gameObject.live && !mb.destroyed)
                Enable(mb);
        }

        internal static void Enable(MonoBehaviour mb) {
            if(mb.enableDelivered)
                return;
            mb.enableDelivered = true;
            CallLifecycle(mb, "OnEnable");
        }

        internal static void Disable(MonoBehaviour mb) {
            if(!mb.enableDelivered)
                return;
            mb.enableDelivered = false;
            CallLifecycle(mb, "OnDisable");
        }
    }
}
