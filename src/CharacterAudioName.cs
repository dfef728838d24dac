/*
 * Links an animation name to an audio clip and a loop flag.
 */
using UnityEngine;

public class CharacterAudioName : MonoBehaviour 
{
	public string audioName;
	public AudioClip audioClip;
	public bool loop;

}
