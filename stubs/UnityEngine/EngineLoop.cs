// Stand-in for the Unity engine: the player loop (Start, Update, coroutines, Invoke, LateUpdate,
// end-of-frame destruction), the clock, and the registry of live objects. The start program and
// the tests drive it one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public static class Time {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Here this is the sum of the unscaled deltas passed to Step, so it stands still between
        /// steps. In Unity it is real elapsed time since startup and keeps advancing within a
        /// frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
    }

    public static class EngineLoop {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static List<Action> later = new List<Action>();
        static int dormantDepth, assetDepth;
        static readonly List<GameObject> dormantCreated = new List<GameObject>();

        class InvokeEntry {
            public MonoBehaviour owner;
            public string name;
            public float at;
            public float repeat;
        }

        /// <summary>Forgets every object, coroutine and registry; the clock goes back to zero.</summary>
        public static void Reset() {
            foreach(var g in objects)
                foreach(var c in g.components) {
                    c.destroyed = true;
                }
            foreach(var g in objects)
                g.destroyed = true;
            objects.Clear();
            routines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            later = new List<Action>();
            dormantDepth = assetDepth = 0;
            dormantCreated.Clear();
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            Resources.Clear();
            SceneManagement.SceneManager.Clear();
            Debug.Clear();
            Application.Reset();
            global::EasyTouch.ResetForTests();
            Input.Reset();
            StandInState.Reset();
        }

        /// <summary>Runs action at the start of the next frame (plug-ins answer this way).</summary>
        public static void Later(Action action) { later.Add(action); }

        /// <summary>Objects created inside build are woken (Awake, OnEnable) only when it returns,
        /// as a scene's objects are once the scene has been read.</summary>
        public static void Build(Action build) {
            dormantDepth++;
            List<GameObject> created;
            try {
                build();
            } finally {
                dormantDepth--;
                created = TakeDormant();
            }
            Wake(created);
        }

        /// <summary>A prefab or other asset: its objects stay out of the world and never wake;
        /// Instantiate makes live copies.</summary>
        public static GameObject Asset(Func<GameObject> build) {
            int first = dormantCreated.Count;
            dormantDepth++;
            assetDepth++;
            try {
                return build();
            } finally {
                dormantDepth--;
                assetDepth--;
                dormantCreated.RemoveRange(first, dormantCreated.Count - first);
            }
        }

        static List<GameObject> TakeDormant() {
            if(dormantDepth > 0)
                return new List<GameObject>();
            var created = dormantCreated.ToList();
            dormantCreated.Clear();
            return created;
        }

        internal static bool Dormant { get { return dormantDepth > 0; } }
        internal static bool MakingAsset { get { return assetDepth > 0; } }

        internal static void Register(GameObject g) {
            if(dormantDepth > 0) {
                g.dormant = true;
                dormantCreated.Add(g);
            } else
                objects.Add(g);
        }

        internal static void Wake(List<GameObject> created) {
            foreach(var g in created) {
                g.dormant = false;
                objects.Add(g);
            }
            foreach(var g in created)
                if(g.live)
                    foreach(var c in g.components.ToList())
                        if(g.live)
                            Lifecycle.Activate(c);
        }

        /// <summary>Keeps a clone made by Instantiate dormant until its fields are copied.</summary>
        internal static T MakeDormant<T>(Func<T> make, out List<GameObject> created) {
            dormantDepth++;
            try {
                return make();
            } finally {
                dormantDepth--;
                created = TakeDormant();
            }
        }

        internal static IEnumerable<GameObject> LiveObjects() {
            return objects.Where(g => !g.destroyed).ToList();
        }

        static IEnumerable<MonoBehaviour> Behaviours() {
            return objects.Where(g => !g.destroyed).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        static bool Runs(MonoBehaviour mb) {
            return !mb.destroyed && mb.enabled && mb.gameObject.live;
        }

        /// <summary>One frame of deltaTime seconds (scaled by Time.timeScale).</summary>
        public static void Step(float deltaTime = 1f / 30f) {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledTime += deltaTime;
            // Time.deltaTime has no upper bound here: a Step of 2 seconds at timeScale 1 gives a
            // deltaTime of 2. Unity caps deltaTime at Time.maximumDeltaTime, which is one third of
            // a second by default.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.NewFrame();

            var actions = later;
            later = new List<Action>();
            foreach(var action in actions)
                Guard(action);
            SceneManagement.SceneManager.ProcessLoads();

            for(int pass = 0; pass < 10; ++pass) {
                var toStart = Behaviours().Where(mb => mb.awoken && !mb.started && Runs(mb)).ToList();
                if(toStart.Count == 0)
                    break;
                foreach(var mb in toStart)
                    if(!mb.started && Runs(mb)) {
                        mb.started = true;
                        Messages.CallLifecycle(mb, "Start");
                    }
            }

            foreach(var mb in Behaviours())
                if(mb.started && Runs(mb))
                    Messages.CallLifecycle(mb, "Update");

            RunInvokes();
            RunCoroutines();

            foreach(var g in LiveObjects())
                if(g.live)
                    foreach(var c in g.components.ToList())
                        if(!(c is MonoBehaviour) && !c.destroyed && (!(c is Behaviour b) || b.enabled))
                            c.EngineFrame(Time.deltaTime);

            foreach(var mb in Behaviours())
                if(mb.started && Runs(mb))
                    Messages.CallLifecycle(mb, "LateUpdate");

            var due = destroyQueue.Where(p => p.Value <= Time.time).ToList();
            foreach(var p in due) {
                destroyQueue.Remove(p);
                DestroyNow(p.Key);
            }
        }

        /// <summary>Runs frames of deltaTime seconds.</summary>
        public static void Run(int frames, float deltaTime = 1f / 30f) {
            for(int i = 0; i < frames; ++i)
                Step(deltaTime);
        }

        /// <summary>Runs frames until seconds of scaled time have passed.</summary>
        public static void RunFor(float seconds, float deltaTime = 1f / 30f) {
            float end = Time.time + seconds;
            while(Time.time < end - 1e-5f)
                Step(deltaTime);
        }

        static void Guard(Action action) {
            try {
                action();
            } catch(Exception e) {
                Debug.LogException(e);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
            if(routine == null)
                return null;
            if(owner.destroyed || !owner.gameObject.live) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            routines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c) {
            if(c.owner.destroyed)
                c.done = true;
            if(c.done)
                return;
            bool more;
            try {
                more = c.routine.MoveNext();
            } catch(Exception e) {
                Debug.LogException(e);
                more = false;
            }
            if(c.done)
                return;
            if(!more) {
                Finish(c);
                return;
            }
            var yielded = c.routine.Current;
            if(yielded is IEnumerator nested)
                yielded = StartCoroutine(c.owner, nested, null);
            c.waitingFor = yielded;
            c.yieldedFrame = Time.frameCount;
            if(yielded is WaitForSeconds w)
                c.resumeAt = Time.time + w.seconds;
        }

        static void Finish(Coroutine c) {
            c.done = true;
            routines.Remove(c);
            foreach(var parent in routines.Where(p => p.waitingFor == c).ToList())
                Advance(parent);
        }

        static bool Ready(Coroutine c) {
            if(c.owner.destroyed)
                return false;
            switch(c.waitingFor) {
                case WaitForSeconds _:
                    return Time.time >= c.resumeAt;
                case Coroutine nested:
                    return nested.done;
                case AsyncOperation op:
                    return op.isDone && Time.frameCount > c.yieldedFrame;
                default:
                    // Any other yielded value, null included, resumes in a later frame. Unity
                    // instead resumes WaitForEndOfFrame at the end of the same frame and
                    // WaitForFixedUpdate after the physics step, and this stub does not tell these
                    // apart.
                    return Time.frameCount > c.yieldedFrame;
            }
        }

        static void RunCoroutines() {
            foreach(var c in routines.ToList())
                if(!c.done && Ready(c))
                    Advance(c);
            routines.RemoveAll(c => c.done || c.owner.destroyed);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which) {
            foreach(var c in routines.Where(c => c.owner == (object)owner && which(c)).ToList()) {
                c.done = true;
                routines.Remove(c);
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat) {
            invokes.Add(new InvokeEntry { owner = owner, name = name, at = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string name) {
            invokes.RemoveAll(i => i.owner == (object)owner && (name == null || i.name == name));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name) {
            return invokes.Any(i => i.owner == (object)owner && i.name == name);
        }

        static void RunInvokes() {
            foreach(var entry in invokes.Where(i => i.at <= Time.time).OrderBy(i => i.at).ToList()) {
                if(!invokes.Contains(entry))
                    continue;
                if(entry.owner.destroyed) {
                    invokes.Remove(entry);
                    continue;
                }
                if(entry.repeat > 0f)
                    entry.at += entry.repeat;
                else
                    invokes.Remove(entry);
                if(!Messages.CallByName(entry.owner, entry.name, null, false))
                    Debug.LogError("Trying to Invoke method: " + entry.owner.GetType().Name + "." + entry.name + " couldn't be called.");
            }
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj, float t) {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj) {
            if(obj.destroyed)
                return;
            if(obj is GameObject g) {
                var subtree = g.Descendants(true).ToList();
                foreach(var go in subtree)
                    foreach(var c in go.components.ToList())
                        EndComponent(c);
                foreach(var go in subtree) {
                    foreach(var c in go.components)
                        c.destroyed = true;
                    go.destroyed = true;
                    objects.Remove(go);
                }
                g.transform.DetachForDestroy();
            } else if(obj is Component component) {
                // Destroying a Transform is silently ignored here. Unity also refuses it, but logs
                // an error telling the caller to destroy the GameObject instead.
                if(component is Transform)
                    return;
                EndComponent(component);
                component.destroyed = true;
                component.gameObject.components.Remove(component);
            } else
                obj.destroyed = true;
        }

        static void EndComponent(Component c) {
            var mb = c as MonoBehaviour;
            if(mb == null || mb.destroyed)
                return;
            Lifecycle.Disable(mb);
            StopCoroutines(mb, r => true);
            CancelInvokes(mb, null);
            if(mb.awoken)
                Messages.CallLifecycle(mb, "OnDestroy");
        }
    }
}
