using UnityEngine;

/// <summary>
/// The background music on the main camera: the tracks play one after another with a pause
/// between them, or fixedSource alone while it is set, and nothing plays while the music option is
/// off. Other sounds, such as the music box, reserve a silence with waitForTime.
/// </summary>
public class BackgroundAudio : MonoBehaviour {
	public AudioSource[] tracks;
	public float minimumPause = 5;
	public float maximumPause = 20;
	public string gameDataString = "game";

	/// <summary>
	/// Seconds of silence after a change of music; a negative value starts the new music at once.
	/// </summary>
	[HideInInspector]
	public float nextPause = -1;
	/// <summary>
	/// Set it to stop what plays and go on with fixedSource, or with the tracks when that is null.
	/// </summary>
	[HideInInspector]
	public bool changeMusic;
	[HideInInspector]
	public AudioSource fixedSource;

	protected GameData game;
	protected AudioSource current;
	protected int nextTrack = 0;
	protected System.Random random = new System.Random();
	/// <summary>
	/// Time.time before which no music starts.
	/// </summary>
	protected float nextTime = 0;

	protected void Start() {
		game = SwapScene.GetScene(transform).data[gameDataString].data as GameData;
	}

	/// <summary>
	/// Reserves duration seconds of silence after the piece that is playing, and returns the
	/// seconds until that silence begins. The music comes back after it at the earliest.
	/// </summary>
	public float waitForTime(float duration) {
		float wait = 0;
		if (current != null && current.isPlaying) {
			wait = current.clip.length - current.time;
		}
		nextTime = Mathf.Max(nextTime, Time.time + wait + duration);
		return wait;
	}

	/// <summary>
	/// Lets the music start again seconds from now, shortening a longer reservation.
	/// </summary>
	public void setTime(float seconds) {
		nextTime = Time.time + seconds;
	}

	protected void Update() {
		if (changeMusic) {
			changeMusic = false;
			stop();
			nextTime = Time.time + Mathf.Max(nextPause, 0);
		}
		if (!game.withMusic) {
			stop();
			return;
		}
		if (current != null) {
			if (current.isPlaying) {
				return;
			}
			// The piece has ended: a pause follows, or the rest of a longer reservation.
			current = null;
			nextTime = Mathf.Max(nextTime, Time.time + minimumPause + (float)random.NextDouble() * (maximumPause - minimumPause));
			return;
		}
		if (Time.time < nextTime) {
			return;
		}
		if (fixedSource != null) {
			current = fixedSource;
		} else {
			current = tracks[nextTrack];
			nextTrack = (nextTrack + 1) % tracks.Length;
		}
		current.Play();
	}

	protected void stop() {
		if (current != null) {
			current.Stop();
			current = null;
		}
	}
}
