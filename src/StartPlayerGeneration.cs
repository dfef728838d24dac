/*
 * At start, has the PlayerGenerator build a player into the attached CharacterAnimator, then
 * disables itself.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(PlayerGenerator))]
[RequireComponent(typeof(CharacterAnimator))]
public class StartPlayerGeneration : MonoBehaviour {
	// Use this for initialization
	void Start () {
		GetComponent<PlayerGenerator>().Create(GetComponent<CharacterAnimator>());
		this.enabled = false;
	}
}
