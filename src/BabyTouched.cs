/*
 * Responds to a touch gesture by marking the parent character's state as touched, unless it is
 * already touched or asleep.
 */
using UnityEngine;

public class BabyTouched : MonoBehaviour, TouchGesture.ITouchGesture {

    protected CharacterBase characterBase;

    void TouchGesture.ITouchGesture.act() {
        CharacterBase.State state = characterBase.state;
        if (state.touched == 0 && !characterBase.sleepNowActived) {
            state.touched = 2;
            characterBase.state = state;
        }        
    }

    protected void Start() {
        characterBase = GetComponentInParent<CharacterBase>();

    }
}
