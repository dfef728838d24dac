/*
 * Answers GUIState's acceptance query from the sibling ButtonRotation's click and drag states.
 * Each field either ignores its state or requires it to be on or off.
 */
using UnityEngine;

[RequireComponent(typeof(ButtonRotation))]
public class ButtonRotationAccepter : MonoBehaviour, GUIState.IAccepter
{
  protected ButtonRotation buttonRotation;

  public enum Value { Ignored, Actived, Inactived }
  public Value acceptingClicks;
  public Value acceptingDrags;

  bool GUIState.IAccepter.accepted()
  {
    if (buttonRotation == null)
      buttonRotation = GetComponent<ButtonRotation>();

    // Either non-ignored check is enough. For example, acceptingClicks = Inactived accepts
    // whenever inClickAction is false.
    if (acceptingClicks != Value.Ignored && (acceptingClicks == Value.Actived) == buttonRotation.inClickAction)
      return true;
    if (acceptingDrags != Value.Ignored && (acceptingDrags == Value.Actived) == buttonRotation.inDragAction)
      return true;
    return false;
  }
}
