// Stand-in for the Unity engine: UnityEngine.AnimationState (the playback state of one clip in a
// legacy Animation), its base TrackedReference, and the WrapMode, QueueMode and AnimationBlendMode
// enums. Animation.cs advances the states; bone poses are not computed.
using System.Runtime.CompilerServices;

namespace UnityEngine {
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    /// <summary>A reference to an engine-side object that can go away (a removed AnimationState):
    /// compared by reference, and equal to null once it is gone.</summary>
    public class TrackedReference {
        internal TrackedReference() { }

        internal virtual bool Alive { get { return true; } }

        static bool IsNull(TrackedReference r) {
            return (object)r == null || !r.Alive;
        }

        public static bool operator ==(TrackedReference x, TrackedReference y) {
            bool xn = IsNull(x), yn = IsNull(y);
            if(xn || yn)
                return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(TrackedReference x, TrackedReference y) { return !(x == y); }

        public static implicit operator bool(TrackedReference r) { return !IsNull(r); }

        public override bool Equals(object o) {
            var r = o as TrackedReference;
            if(o != null && r == null)
                return false;
            return this == r;
        }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
    }

    /// <summary>One clip's playback in an Animation: time, speed, weight, wrap mode, layer. A state
    /// made by PlayQueued/CrossFadeQueued is a clone of the named state ("name - Queued Clone")
    /// that is removed (and then equals null) once it stops.</summary>
    public sealed class AnimationState : TrackedReference {
        internal readonly Animation owner;
        readonly AnimationClip stateClip;
        readonly string stateName;
        /// <summary>For a queued clone, the state it was copied from; null otherwise.</summary>
        internal readonly AnimationState original;
        internal bool removed;

        float timeField;
        float weightField;
        internal bool enabledField;
        /// <summary>The time is 0 because the state was (re)started: events at time 0 still fire.</summary>
        internal bool fromStart = true;

        /// <summary>A queued clone waiting for the states playing before it (CompleteOthers).</summary>
        internal bool waiting;
        internal float queuedFade;

        /// <summary>A crossfade in progress: weight moves to fadeTarget at fadeRate per second; a
        /// state fading out stops when it reaches 0.</summary>
        internal bool fading;
        internal float fadeTarget;
        internal float fadeRate;

        internal AnimationState(Animation owner, AnimationClip clip, string name, AnimationState original) {
            this.owner = owner;
            stateClip = clip;
            stateName = name;
            this.original = original;
            speed = 1f;
            wrapMode = clip == null ? WrapMode.Default : clip.wrapMode;
            if(original != null) {
                speed = original.speed;
                wrapMode = original.wrapMode;
                layer = original.layer;
                blendMode = original.blendMode;
            }
        }

        internal override bool Alive { get { return !removed && (object)owner != null && !owner.destroyed; } }

        public string name { get { return stateName; } }
        public AnimationClip clip { get { return stateClip; } }
        public float length { get { return (object)stateClip == null ? 0f : stateClip.length; } }

        /// <summary>Seconds into the clip; keeps growing past the end for Loop, PingPong and
        /// ClampForever (the pose wraps or holds).</summary>
        public float time {
            get { return timeField; }
            set {
                timeField = value;
                fromStart = value == 0f;
            }
        }

        public float normalizedTime {
            get {
                float l = length;
                return l > 0f ? timeField / l : 0f;
            }
            set { time = value * length; }
        }

        public float speed { get; set; }

        /// <summary>Speed in clip lengths per second (speed / length).</summary>
        public float normalizedSpeed {
            get {
                float l = length;
                return l > 0f ? speed / l : 0f;
            }
            set { speed = value * length; }
        }

        /// <summary>Blend weight; setting it ends a crossfade in progress on this state.</summary>
        public float weight {
            get { return weightField; }
            set {
                weightField = value;
                fading = false;
            }
        }

        internal void SetWeightKeepFade(float value) { weightField = value; }

        /// <summary>Whether the state plays (its time advances and its events fire).</summary>
        public bool enabled {
            get { return enabledField; }
            set {
                enabledField = value;
                if(value)
                    waiting = false;
            }
        }

        public WrapMode wrapMode { get; set; }
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }

        internal WrapMode EffectiveWrapMode {
            get { return wrapMode == WrapMode.Default ? WrapMode.Once : wrapMode; }
        }

        internal bool IsClone { get { return original != null; } }
    }
}
