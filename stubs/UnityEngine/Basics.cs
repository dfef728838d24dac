// Stand-in for the Unity engine: yield instructions, attributes, SendMessageOptions and the log.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal object waitingFor;
        internal int yieldedFrame;
        internal float resumeAt;
        internal Coroutine() { }
    }

    public class AsyncOperation : YieldInstruction {
        public bool isDone { get; internal set; }
        /// <summary>
        /// In this stub progress is only ever 0 or 1, following isDone, unlike Unity, which reports
        /// fractional progress while the operation is still running.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute {
        readonly Type[] types;
        public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { types = new[] { requiredComponent, requiredComponent2 }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { types = new[] { requiredComponent, requiredComponent2, requiredComponent3 }; }
        internal IEnumerable<Type> Types() { return types; }
    }

    /// <summary>The engine's log: kept in memory for the tests, echoed to the console when asked.</summary>
    public static class Debug {
        public static readonly List<string> messages = new List<string>();
        public static readonly List<string> errors = new List<string>();
        public static bool echo;

        internal static void Clear() {
            messages.Clear();
            errors.Clear();
        }

        static void Write(string line) {
            messages.Add(line);
            if(echo)
                Console.WriteLine(line);
        }

        public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Write("Warning: " + message); }

        public static void LogError(object message) {
            errors.Add(message == null ? "Null" : message.ToString());
            Write("Error: " + message);
        }

        public static void LogException(Exception exception) {
            errors.Add(exception.ToString());
            Write("Exception: " + exception);
        }
    }
}
