/*
 * Plays the next listed animation each time a touch begins and then fully ends.
 */
using UnityEngine;
using System.Collections;

public class CameraToga : MonoBehaviour {
	public string[] animations;

	private void Start() {
		StartCoroutine("doAnim");
	}

	protected IEnumerator doAnim() {
		int onAnimation = 0;
		while(true) {
			while (Input.touches.Length == 0) {
				yield return 1;
			}
			while (Input.touches.Length != 0) {
				yield return 1;
			}
			// The first completed touch plays index 1, so three names cycle 1, 2, 0.
			onAnimation++;
			onAnimation = onAnimation % animations.Length;
			GetComponent<Animation>().Play(animations[onAnimation]);
		}
	}
}
