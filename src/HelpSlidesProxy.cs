/*
 * Passes a touch gesture's act call to the linked HelpSlides as a button click.
 */
using UnityEngine;

public class HelpSlidesProxy : MonoBehaviour, TouchGesture.ITouchGesture {
    public HelpSlides helpSlides;

    public void act() {
        helpSlides.ButtonClicked();
    }
}
