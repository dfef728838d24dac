// Stand-in for the Easy Movie Texture plug-in: MediaPlayerCtrl, the video player component. Nothing
// is drawn; a clip of clipLength seconds plays in unscaled time (a native player does not pause with
// Time.timeScale), and OnEnd is raised once when it has played to the end.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour {
    public delegate void VideoEnd();

    enum State { Ready, Playing, Stopped, Ended }

    /// <summary>Raised once when the clip has played to its end (not by Stop).</summary>
    [System.NonSerialized]
    public VideoEnd OnEnd;

    /// <summary>Length of the clip in seconds.</summary>
    public float clipLength = 5f;
    /// <summary>Starts playing by itself on Start, as the plug-in's auto-play option does.</summary>
    public bool autoPlay = true;

    [SerializeField]
    State state = State.Ready;
    [SerializeField]
    float position;

    /// <summary>Plays from the start; does nothing while already playing.</summary>
    public void Play() {
        if(state == State.Playing)
            return;
        position = 0f;
        state = State.Playing;
    }

    /// <summary>Stops and rewinds without raising OnEnd.</summary>
    public void Stop() {
        state = State.Stopped;
        position = 0f;
    }

    protected void Start() {
        if(autoPlay && state == State.Ready)
            Play();
    }

    protected void Update() {
        if(state != State.Playing)
            return;
        position += Time.unscaledDeltaTime;
        if(position >= clipLength) {
            position = clipLength;
            state = State.Ended;
            if(OnEnd != null)
                OnEnd();
        }
    }
}
