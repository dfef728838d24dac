/*
 * When the movie in this object's MediaPlayerCtrl reaches its end, stops the movie and destroys
 * the shot camera's game object.
 */
using UnityEngine;

[RequireComponent(typeof(MediaPlayerCtrl))]
[RequireComponent(typeof(Renderer))]
public class ShotManager : MonoBehaviour {
	public Camera shotCamera;
	
	[HideInInspector]
	public Camera screenshotCamera;
	protected MediaPlayerCtrl movie;
	protected bool init = false;
	[HideInInspector]
	public ButtonShot button;
	
	protected void Awake(){
		movie = GetComponent<MediaPlayerCtrl>();
		// Subscribing in Awake catches the end event of any playback started afterwards.
		movie.OnEnd += OnFinished;
	}
	
	protected void OnFinished()
    {
        movie.Stop();
        Destroy(shotCamera.gameObject);
    }
}
