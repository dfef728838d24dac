/*
 * Loops a hug animation while the component is enabled. stopCrying switches to a stop-crying
 * animation, clears the crying state and turns CharacterBase back on.
 */
using UnityEngine;

public class HugAction : MonoBehaviour {
    public string animationName;
    public string stopCryingAnimationName;
    public CharacterBase characterBase;

    protected void OnEnable() {
        StartCoroutine(doAnimation());
    }

    /// <summary>
    /// Every animation-length seconds it clears the queue and re-appends the animation. The length
    /// is read once. The loop runs until stopCrying calls StopAllCoroutines.
    /// </summary>
    protected System.Collections.IEnumerator doAnimation() {
        var character = GetComponent<Character>();
        var length = character.animationLength(animationName);
        while(true) {
            character.resetAnimations(true);
            character.appendAnimation(animationName, -1);
            yield return new WaitForSeconds(length);
        }
    }

    public void stopCrying() {
        StopAllCoroutines();
        StartCoroutine(doStopCrying());
    }

    /// <summary>
    /// The stop-crying animation replays until Character.enabled is true, and CharacterBase is
    /// enabled after each full play. If Character is already enabled, nothing plays.
    /// </summary>
    public System.Collections.IEnumerator doStopCrying() {
        var character = GetComponent<Character>();
        var length = character.animationLength(stopCryingAnimationName);
        if(characterBase == null)
            characterBase = GetComponent<CharacterBase>();
        var state = characterBase.state;
        if(state.crying) {
            state.crying = false;
            characterBase.state = state;
        }
        while(true) {
            if(character.enabled)
                break;
            character.resetAnimations(true);
            character.appendAnimation(stopCryingAnimationName, -1);
            yield return new WaitForSeconds(length);
            characterBase.enabled = true;
        }
    }
}
