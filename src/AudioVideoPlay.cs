/*
 * When the object starts, waits two frames, then plays the required MediaPlayerCtrl and, if
 * present, the AudioSource on the same object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(MediaPlayerCtrl))]
public class AudioVideoPlay : MonoBehaviour
{
  protected MediaPlayerCtrl movie;

  protected void Awake()
  {
    movie = GetComponent<MediaPlayerCtrl>();
  }

  protected IEnumerator Start()
  {
    yield return null;
    yield return null;
    movie.Play();
    var audio = GetComponent<AudioSource>();
    if (audio != null)
    {
      audio.Play();
    }
  }
}
