// Stand-in for the Unity engine: UnityEngine.AnimationClip (a legacy clip asset: name, length,
// wrap mode and its AnimationEvents; no curves) and UnityEngine.AnimationEvent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class AnimationClip : Object {
        List<AnimationEvent> eventList = new List<AnimationEvent>();

        public AnimationClip() { name = ""; }

        /// <summary>A clip of the given name lasting length seconds (the scenes' clip assets are
        /// absent: the start program and the tests make them this way).</summary>
        public AnimationClip(string name, float length) {
            this.name = name;
            this.length = length;
        }

        /// <summary>Duration in seconds (settable for fixtures).</summary>
        public float length { get; set; }

        /// <summary>The wrap mode a new AnimationState of this clip starts with (Default = Once).</summary>
        public WrapMode wrapMode { get; set; }

        /// <summary>Copies of the clip's events, in time order; setting replaces them.</summary>
        public AnimationEvent[] events {
            get { return eventList.Select(e => e.Copy()).ToArray(); }
            set {
                eventList = new List<AnimationEvent>();
                if(value != null)
                    foreach(var e in value)
                        AddEvent(e);
            }
        }

        /// <summary>Adds a copy of evt (later changes to evt do not reach the clip).</summary>
        public void AddEvent(AnimationEvent evt) {
            if(evt == null)
                throw new ArgumentNullException("evt");
            var copy = evt.Copy();
            int at = eventList.Count;
            while(at > 0 && eventList[at - 1].time > copy.time)
                at--;
            eventList.Insert(at, copy);
        }

        internal List<AnimationEvent> EventList { get { return eventList; } }

        internal override Object CloneAsset() {
            var copy = (AnimationClip)base.CloneAsset();
            copy.eventList = eventList.Select(e => e.Copy()).ToList();
            return copy;
        }
    }

    /// <summary>A call an AnimationClip makes when its playing state passes time: the method
    /// functionName of every MonoBehaviour on the Animation's GameObject is called with nothing,
    /// the AnimationEvent, or objectReferenceParameter, as its signature asks.</summary>
    public sealed class AnimationEvent {
        public string functionName { get; set; }
        public float time { get; set; }
        public Object objectReferenceParameter { get; set; }
        public SendMessageOptions messageOptions { get; set; } = SendMessageOptions.RequireReceiver;

        internal AnimationEvent Copy() { return (AnimationEvent)MemberwiseClone(); }
    }
}
