// Stand-in for the Unity engine: UnityEngine.Animation (the legacy animation component). It keeps
// an AnimationState per clip, advances the playing ones every frame (wrap modes, crossfades,
// queued clips) and fires the clips' AnimationEvents as messages to the MonoBehaviours of its
// GameObject. Bone poses are not computed (Sample does nothing visible).
//
// Rules of this stand-in, chosen where the engine's behaviour is not spelt out by the callers:
// - Play(name) stops the other states of the same layer; a state already playing is not rewound.
// - PlayQueued/CrossFadeQueued play a clone of the named state ("name - Queued Clone", copying its
//   speed, wrapMode, layer and blendMode, starting at time 0). PlayNow starts it at once;
//   CompleteOthers starts it when no other state of its layer plays (and earlier queued clones of
//   that layer have started); CrossFadeQueued then fades it in over fadeLength from that moment.
//   A clone is removed (and equals null) once it stops: Once reaching its end, faded out, Stop(),
//   or disabled through enabled = false (removed at the end of the next frame).
// - Crossfades move weights at 1/fadeLength per second; the other states of the layer are stopped
//   when their weight reaches 0.
// - Events fire when a playing state's time passes their time during a frame (an event at time 0
//   also fires on the first frame after Play/Rewind/Stop). Once stops at the end (enabled false,
//   time back to 0) after firing the events up to and including clip.length; ClampForever fires
//   them once and keeps playing; Loop and PingPong fire them on every pass. All the events of a
//   frame are collected first, the states are updated, then the events are sent in order.
// - AddClip(clip, newName) renames clip to newName when they differ, so that state.clip.name is
//   the state's name and events added later to that clip object fire (src adds events to the very
//   clip it passed to AddClip, then plays by clip.name).
// - Setting clip (the default clip) also adds it as a state if it is not one yet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Animation : Behaviour, IEnumerable {
        // Serialized so that Instantiate copies the clip list; the copy builds fresh states.
        [SerializeField] AnimationClip defaultClip;
        [SerializeField] List<AnimationClip> clipList = new List<AnimationClip>();
        [SerializeField] List<string> clipNames = new List<string>();

        List<AnimationState> states = new List<AnimationState>();
        List<AnimationClip> builtFrom;

        /// <summary>Rebuilds the states when the clip list is not the one they were made from
        /// (a fresh component, or a copy made by Instantiate).</summary>
        void EnsureStates() {
            if(ReferenceEquals(builtFrom, clipList))
                return;
            foreach(var s in states)
                s.removed = true;
            states = new List<AnimationState>();
            if(clipList == null)
                clipList = new List<AnimationClip>();
            if(clipNames == null)
                clipNames = new List<string>();
            for(int i = 0; i < clipList.Count; ++i) {
                var c = clipList[i];
                string n = i < clipNames.Count ? clipNames[i] : ((object)c == null ? "" : c.name);
                states.Add(new AnimationState(this, c, n, null));
            }
            builtFrom = clipList;
        }

        // ---- clips and states ----

        /// <summary>The default clip (played by Play()).</summary>
        public AnimationClip clip {
            get { return defaultClip; }
            set {
                defaultClip = value;
                EnsureStates();
                if(value != null && !clipList.Any(c => ReferenceEquals(c, value)))
                    AddClip(value, value.name);
            }
        }

        public void AddClip(AnimationClip clip, string newName) {
            if(clip == null)
                throw new NullReferenceException("AddClip: the clip is null.");
            EnsureStates();
            if(clip.name != newName)
                clip.name = newName;
            int existing = clipNames.IndexOf(newName);
            if(existing >= 0) {
                clipList.RemoveAt(existing);
                clipNames.RemoveAt(existing);
                foreach(var s in states.Where(s => !s.IsClone && s.name == newName).ToList())
                    Remove(s);
            }
            clipList.Add(clip);
            clipNames.Add(newName);
            states.Add(new AnimationState(this, clip, newName, null));
        }

        /// <summary>Removes the clip and every state (queued clones too) playing it.</summary>
        public void RemoveClip(AnimationClip clip) {
            EnsureStates();
            for(int i = clipList.Count - 1; i >= 0; --i)
                if(ReferenceEquals(clipList[i], clip)) {
                    clipList.RemoveAt(i);
                    clipNames.RemoveAt(i);
                }
            foreach(var s in states.Where(s => ReferenceEquals(s.clip, clip)).ToList())
                Remove(s);
        }

        public int GetClipCount() {
            EnsureStates();
            return clipList.Count;
        }

        /// <summary>The state of that name, or null.</summary>
        public AnimationState this[string name] {
            get {
                EnsureStates();
                return states.FirstOrDefault(s => !s.IsClone && s.name == name)
                    ?? states.FirstOrDefault(s => s.name == name);
            }
        }

        /// <summary>Enumerates the states (queued clones included) as they are now.</summary>
        public IEnumerator GetEnumerator() {
            EnsureStates();
            return states.ToList().GetEnumerator();
        }

        /// <summary>Whether any state plays or waits in the queue.</summary>
        public bool isPlaying {
            get {
                EnsureStates();
                return states.Any(s => s.enabledField || s.waiting);
            }
        }

        // ---- playing ----

        public bool Play() {
            EnsureStates();
            if(defaultClip == null)
                return false;
            var state = states.FirstOrDefault(s => !s.IsClone && ReferenceEquals(s.clip, defaultClip))
                ?? this[defaultClip.name];
            if(state == null)
                return false;
            PlayState(state);
            return true;
        }

        public bool Play(string animation) {
            var state = this[animation];
            if(state == null) {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            PlayState(state);
            return true;
        }

        public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers) {
            return Queue(animation, 0f, queue);
        }

        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers) {
            return Queue(animation, fadeLength, queue);
        }

        /// <summary>Stops every state (time back to 0); queued clones are removed.</summary>
        public void Stop() {
            EnsureStates();
            foreach(var s in states.ToList())
                StopState(s);
        }

        /// <summary>Stops the state of that name (time back to 0).</summary>
        public void Stop(string name) {
            EnsureStates();
            foreach(var s in states.Where(s => s.name == name).ToList())
                StopState(s);
        }

        /// <summary>Puts every state back to time 0 (playing ones keep playing).</summary>
        public void Rewind() {
            EnsureStates();
            foreach(var s in states)
                s.time = 0f;
        }

        public void Rewind(string name) {
            EnsureStates();
            foreach(var s in states.Where(s => s.name == name))
                s.time = 0f;
        }

        /// <summary>Would apply the current pose; poses are not computed.</summary>
        public void Sample() {
            EnsureStates();
        }

        void PlayState(AnimationState state) {
            foreach(var s in states.ToList())
                if(!ReferenceEquals(s, state) && s.layer == state.layer && s.enabledField)
                    StopState(s);
            state.enabled = true;
            state.weight = 1f;
        }

        void CrossFade(AnimationState state, float fadeLength) {
            if(fadeLength <= 0f) {
                PlayState(state);
                return;
            }
            float rate = 1f / fadeLength;
            foreach(var s in states)
                if(!ReferenceEquals(s, state) && s.layer == state.layer && s.enabledField) {
                    s.fading = true;
                    s.fadeTarget = 0f;
                    s.fadeRate = rate;
                }
            if(!state.enabledField) {
                state.SetWeightKeepFade(0f);
                state.enabled = true;
            }
            state.fading = true;
            state.fadeTarget = 1f;
            state.fadeRate = rate;
        }

        AnimationState Queue(string animation, float fadeLength, QueueMode queue) {
            var source = this[animation];
            if(source == null) {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return null;
            }
            if(source.IsClone)
                source = source.original;
            var clone = new AnimationState(this, source.clip, source.name + " - Queued Clone", source);
            states.Add(clone);
            if(queue == QueueMode.PlayNow)
                CrossFade(clone, fadeLength);
            else {
                clone.waiting = true;
                clone.queuedFade = fadeLength;
                StartQueued();
            }
            return clone;
        }

        /// <summary>Starts each waiting clone whose layer has nothing playing and no earlier
        /// waiting clone.</summary>
        void StartQueued() {
            var layersSeen = new HashSet<int>();
            foreach(var s in states.ToList()) {
                if(!s.waiting || s.removed)
                    continue;
                if(!layersSeen.Add(s.layer))
                    continue;
                if(states.Any(o => o.layer == s.layer && o.enabledField))
                    continue;
                s.waiting = false;
                CrossFade(s, s.queuedFade);
            }
        }

        void StopState(AnimationState s) {
            s.enabledField = false;
            s.waiting = false;
            s.fading = false;
            s.time = 0f;
            if(s.IsClone)
                Remove(s);
        }

        void Remove(AnimationState s) {
            s.enabledField = false;
            s.waiting = false;
            s.removed = true;
            // By reference: a removed state equals every other removed one.
            states.RemoveAll(x => ReferenceEquals(x, s));
        }

        // ---- the frame ----

        struct Firing {
            public float at;
            public int order;
            public AnimationEvent evt;
        }

        internal override void EngineFrame(float deltaTime) {
            EnsureStates();
            var firings = new List<Firing>();
            foreach(var s in states.ToList())
                if(s.enabledField && !s.removed)
                    Advance(s, deltaTime, firings);

            foreach(var s in states.ToList()) {
                if(!s.fading || s.removed)
                    continue;
                float w = s.weight, step = s.fadeRate * deltaTime;
                w = w < s.fadeTarget ? Math.Min(w + step, s.fadeTarget) : Math.Max(w - step, s.fadeTarget);
                s.SetWeightKeepFade(w);
                if(w == s.fadeTarget) {
                    s.fading = false;
                    if(s.fadeTarget <= 0f)
                        StopState(s);
                }
            }

            foreach(var s in states.Where(s => s.IsClone && !s.enabledField && !s.waiting).ToList())
                Remove(s);

            foreach(var f in firings) {
                if(destroyed || owner == null || !gameObject.live)
                    break;
                Fire(f.evt);
            }

            if(!destroyed)
                StartQueued();
        }

        void Advance(AnimationState s, float deltaTime, List<Firing> firings) {
            float delta = s.speed * deltaTime;
            if(delta == 0f || float.IsNaN(delta))
                return;
            float from = s.time, to = from + delta, length = s.length;
            var mode = s.EffectiveWrapMode;
            bool ends = false;
            if(mode == WrapMode.Once) {
                if(delta > 0f && to >= length) {
                    to = length;
                    ends = true;
                } else if(delta < 0f && to <= 0f) {
                    to = 0f;
                    ends = true;
                }
            }

            var found = new List<Firing>();
            var clip = s.clip;
            if((object)clip != null) {
                int order = 0;
                foreach(var e in clip.EventList) {
                    foreach(var at in Occurrences(e.time, length, mode, from, to, delta > 0f, s.fromStart))
                        found.Add(new Firing { at = at, order = order++, evt = e.Copy() });
                }
            }
            found.Sort((a, b) => a.at != b.at ? (delta > 0f ? a.at.CompareTo(b.at) : b.at.CompareTo(a.at)) : a.order.CompareTo(b.order));
            firings.AddRange(found);

            if(ends)
                StopState(s);
            else {
                s.time = to;
                s.fromStart = false;
            }
        }

        /// <summary>The times in the range travelled this frame (from exclusive unless
        /// includeFrom, to inclusive) at which an event at eventTime happens.</summary>
        static IEnumerable<float> Occurrences(float eventTime, float length, WrapMode mode, float from, float to, bool forward, bool includeFrom) {
            float lo = Math.Min(from, to), hi = Math.Max(from, to);
            Func<double, bool> inRange = t => forward
                ? (t > from || (includeFrom && t == from)) && t <= to
                : (t < from || (includeFrom && t == from)) && t >= to;

            var result = new SortedSet<double>();
            bool repeats = (mode == WrapMode.Loop || mode == WrapMode.PingPong) && length > 0f;
            if(eventTime < 0f || eventTime > length)
                return new float[0];
            if(!repeats) {
                if(inRange(eventTime))
                    result.Add(eventTime);
            } else {
                double period = mode == WrapMode.Loop ? length : 2.0 * length;
                long first = (long)Math.Floor((lo - 2.0 * length) / period);
                long last = (long)Math.Ceiling(hi / period);
                if(last - first > 100000)
                    first = last - 100000;
                for(long n = first; n <= last; ++n) {
                    double start = n * period;
                    var candidates = mode == WrapMode.Loop
                        ? new[] { start + eventTime }
                        : new[] { start + eventTime, start + 2.0 * length - eventTime };
                    foreach(var t in candidates) {
                        // An event at the clip's end does not happen at the very start.
                        if(t == 0.0 && eventTime >= length && length > 0f)
                            continue;
                        if(inRange(t))
                            result.Add(t);
                    }
                }
            }
            return result.Select(t => (float)t).ToArray();
        }

        // ---- event dispatch ----

        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<(Type, string), MethodInfo[]> receivers = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>The most derived declarations of name in type (below MonoBehaviour).</summary>
        static MethodInfo[] Receivers(Type type, string name) {
            if(!receivers.TryGetValue((type, name), out var found)) {
                found = new MethodInfo[0];
                for(var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    var here = t.GetMethods(Declared).Where(m => m.Name == name).ToArray();
                    if(here.Length > 0) {
                        found = here;
                        break;
                    }
                }
                receivers[(type, name)] = found;
            }
            return found;
        }

        void Fire(AnimationEvent evt) {
            bool received = false;
            foreach(var mb in gameObject.components.OfType<MonoBehaviour>().ToList()) {
                if(mb.destroyed || string.IsNullOrEmpty(evt.functionName))
                    continue;
                var methods = Receivers(mb.GetType(), evt.functionName);
                MethodInfo method;
                object[] args;
                if((method = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(AnimationEvent))) != null)
                    args = new object[] { evt };
                else if((method = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && typeof(Object).IsAssignableFrom(m.GetParameters()[0].ParameterType))) != null) {
                    var p = method.GetParameters()[0].ParameterType;
                    var value = evt.objectReferenceParameter;
                    args = new object[] { value != null && p.IsInstanceOfType(value) ? value : null };
                } else if((method = methods.FirstOrDefault(m => m.GetParameters().Length == 0)) != null)
                    args = new object[0];
                else
                    continue;
                received = true;
                Messages.Call(mb, method, args);
            }
            if(!received && evt.messageOptions == SendMessageOptions.RequireReceiver)
                Debug.LogError("AnimationEvent '" + evt.functionName + "' on animation '" + name + "' has no receiver! Are you missing a component?");
        }
    }
}
