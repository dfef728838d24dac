/*
 * Turns a touch gesture into a step() call on the linked BirthdayAction.
 */
using UnityEngine;

public class BirthdayCandle : MonoBehaviour, TouchGesture.ITouchGesture {
    public BirthdayAction birthdayAction;

    void TouchGesture.ITouchGesture.act() {
        birthdayAction.step();
    }
}
