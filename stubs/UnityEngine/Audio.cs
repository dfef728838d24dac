// Stand-in for the Unity engine: UnityEngine.AudioSource and AudioClip (play state and a clock;
// no sound).
namespace UnityEngine {
    public sealed class AudioClip : Object {
        public AudioClip() { }

        /// <summary>Stand-in only: a clip lasting length seconds.</summary>
        public AudioClip(float length) { this.length = length; }

        /// <summary>Seconds (settable in the stand-in; 0 = unknown, the clip never ends by itself).</summary>
        public float length { get; set; }
    }

    /// <summary>Play starts the clock, Stop stops it and rewinds. The clock runs in real time (not
    /// scaled by Time.timeScale); a clip with a length wraps when looping and otherwise stops at
    /// its end. Like Unity, a disabled source or one on an inactive object does not play, and
    /// disabling or deactivating it stops it.</summary>
    public sealed class AudioSource : Behaviour {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop;
        [SerializeField] float m_Volume = 1f;
        bool playing;
        float clock;

        public AudioClip clip {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public bool loop {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public float volume {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        /// <summary>Seconds into the clip.</summary>
        public float time {
            get { return clock; }
            set { clock = value < 0f ? 0f : value; }
        }

        public bool isPlaying {
            get {
                if(playing && !isActiveAndEnabled)
                    Halt();
                return playing;
            }
        }

        public void Play() {
            if(!isActiveAndEnabled) {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            playing = true;
            clock = 0f;
        }

        public void Stop() { Halt(); }

        void Halt() {
            playing = false;
            clock = 0f;
        }

        internal override void EngineFrame(float deltaTime) {
            if(!playing)
                return;
            clock += Time.unscaledDeltaTime;
            float length = m_Clip != null ? m_Clip.length : 0f;
            if(length <= 0f || clock < length)
                return;
            if(m_Loop)
                clock %= length;
            else
                Halt();
        }
    }
}
